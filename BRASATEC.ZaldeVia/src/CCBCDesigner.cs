/*
 * Wraps a COM-based choice-task design engine behind the program's own interfaces. The constructor
 * creates one engine instance and runs a two-step unlock handshake with it, throwing if any step
 * fails. After that, every public method forwards its arguments to that same instance. The only
 * translation done here is from the caller's design-type and task-generation enums to the engine's
 * own enums.
 */
using System;
using CoCBCDesign2Lib;
using WellaDex;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Carries only a message, which it hands to the base Exception.
    /// </summary>
    public class CbcExportException : Exception
    {
        public CbcExportException(string message)
            : base(message)
        { }
    }

    public class CCBCDesigner : IComProgressUser, IAttInfoUser
    {
        /// <summary>
        /// Set once in the constructor, before the unlock handshake; if the handshake throws, no
        /// object exists to forward calls through.
        /// </summary>
        private CoCBCDesign2Lib.CBCDesigner2 m_oCoCBCDesigner;


        //===========================================================
        // Start
        //
        // Entry point for running the CBC Designer.
        public void Start(CoCBCDesign2Lib.IProgressWindow oProgress)
        {
            // Makes the same engine call as CreateDesign, passing the progress window through.
            m_oCoCBCDesigner.CreateDesign(oProgress);
        }


        public void SetAttributeInfo(ref int[] alNumLevs, EAprioriRanking.Enum[] aenumAPrioriRanking)
        {
            // The level counts go by ref, so the engine may change or replace the caller's array.
            m_oCoCBCDesigner.SetAttributeInfo(ref alNumLevs);
        }

        public void SetAttributeLabels(ref String[] astrLabels)
        {

        }
    
        public void SetLevelLabels(int lAtt, ref String[] astrLevelLabels)
        {
        }
        public int GetDesignerVersion()
        {
            return m_oCoCBCDesigner.GetDesignerVersion();
        }
        public void Reset()
        {
            m_oCoCBCDesigner.Reset();
        }       
        public void SetDesignParameters(int lDesignSeed,
                                        int lNumberOfVersions,
                                        int lNumTasks,
                                        int lNumConceptsPerTask,
                                        ECbcDesignType.Enum enumDesignMethod,
                                        ETaskGenerationMethod.Enum enumGenMethod)
        {
            // Both locals start at the engine's invalid values. The design method is always
            // overwritten below, and any unlisted design type falls back to standard.
            ENUM_DESIGN_METHOD enumDesign = ENUM_DESIGN_METHOD.DM_INVALID;
            ENUM_TASK_GEN_METHOD enumTask = ENUM_TASK_GEN_METHOD.TGM_INVALID;

            if (enumDesignMethod == ECbcDesignType.Enum.STANDARD)
            {
                enumDesign = ENUM_DESIGN_METHOD.DM_STANDARD;
            }
            else if (enumDesignMethod == ECbcDesignType.Enum.ALT_SPECIFIC)
            {
                enumDesign = ENUM_DESIGN_METHOD.DM_ALTERNATIVE_SPECIFIC;
            }
            else if (enumDesignMethod == ECbcDesignType.Enum.PARTIAL_PROFILE)
            {
                enumDesign = ENUM_DESIGN_METHOD.DM_PARTIAL_PROFILE;
            }
            else
            {
                enumDesign = ENUM_DESIGN_METHOD.DM_STANDARD;
            }

            // Each of the four generation methods maps by name to the engine constant of the same
            // meaning.
            if (enumGenMethod == ETaskGenerationMethod.Enum.COMPLETE_ENUMERATION)
            {
                enumTask = ENUM_TASK_GEN_METHOD.TGM_COMPLETE_ENUMERATION;
            }
            else if (enumGenMethod == ETaskGenerationMethod.Enum.SHORTCUT)
            {
                enumTask = ENUM_TASK_GEN_METHOD.TGM_SHORTCUT;
            }
            else if (enumGenMethod == ETaskGenerationMethod.Enum.RANDOM)
            {
                enumTask = ENUM_TASK_GEN_METHOD.TGM_RANDOM;
            }
            else if (enumGenMethod == ETaskGenerationMethod.Enum.BALANCED_OVERLAP)
            {
                enumTask = ENUM_TASK_GEN_METHOD.TGM_BALANCED_OVERLAP;
            }

            // Seed, version count, task count and concepts per task pass through unchanged; only
            // the two enums are translated.
            m_oCoCBCDesigner.SetDesignParameters(lDesignSeed, lNumberOfVersions, lNumTasks, lNumConceptsPerTask, enumDesign, enumTask);
        }
        
        
        public void SetPartialProfileParameters(int lStartAttrib, int lEndAttrib, int lNumAttribsPerConcept)
        {
            m_oCoCBCDesigner.SetPartialProfileParameters(lStartAttrib, lEndAttrib, lNumAttribsPerConcept);
        }
        public void SetNoOverlapAttribute(int lAttrib)
        {
            m_oCoCBCDesigner.SetNoOverlapAttribute(lAttrib);
        }
        public void AddNullLevelProhibitions(int lMinAllowed, int lMaxAllowed, ref int[] alAttLevs)
        {
            // The min and max allowed counts and the attribute-level array go to the engine as a
            // group prohibition.
            m_oCoCBCDesigner.AddGroupProhibition(lMinAllowed, lMaxAllowed, ref alAttLevs);
            
        }
        public void AddProhibition(int lNumAtts, int lNumConcepts, ref int[] alProhibition)
        {
            m_oCoCBCDesigner.AddProhibition(lNumAtts,lNumConcepts,ref alProhibition);

        }
        public void CreateDesign(CoCBCDesign2Lib.IProgressWindow oProgress)
        {
            m_oCoCBCDesigner.CreateDesign(oProgress);
        }
       
        /// <summary>
        /// The array is passed by ref so the engine can fill or replace it with the rows of the
        /// requested version.
        /// </summary>
        public void GetVersion(int lVersion, ref int[] alVersion)
        {
            m_oCoCBCDesigner.GetVersion(lVersion, ref alVersion);
        }

        //===========================================================
        // Construction-Destruction
        public CCBCDesigner()
        {
            // aKey starts null and is filled by GenerateClientUnlockAKey, then sent by ref so each
            // step can overwrite it with the next key.
            int[] aKey = null;
            int[,] aPrimes = new int[3, 4];

            // Unlock primes (placeholders)
            aPrimes[0, 0] = 0;
            aPrimes[0, 1] = 0;
            aPrimes[0, 2] = 0;
            aPrimes[0, 3] = 0;

            aPrimes[1, 0] = 0;
            aPrimes[1, 1] = 0;
            aPrimes[1, 2] = 0;
            aPrimes[1, 3] = 0;

            aPrimes[2, 0] = 0;
            aPrimes[2, 1] = 0;
            aPrimes[2, 2] = 0;
            aPrimes[2, 3] = 0;

            // Handshake order: the client makes key A, the engine answers through UnlockA, and the
            // client verifies that answer. The client then makes key B and sends it through
            // UnlockB.
            BRASATEC.Application.Licensing.UnlockModule oUnlock = new BRASATEC.Application.Licensing.UnlockModule();
            oUnlock.SetPrimes(aPrimes);

            oUnlock.GenerateClientUnlockAKey(ref aKey);
            //Get Unlock Token
            m_oCoCBCDesigner = new CBCDesigner2();
            // The cast goes through object so that the same COM instance that designs also answers
            // the unlock calls.
            WellaDex.CoBRASATECUnlockModule oCBCDesigner2Unlock = (WellaDex.CoBRASATECUnlockModule)(object)m_oCoCBCDesigner;

            //Send Unlock Token Key A, request Unlock Token Key B
            if (oCBCDesigner2Unlock.UnlockA(ref aKey))
            {
                //If CBCDesigner2 returned valid Unlock Token Key B
                if (oUnlock.VerifyServerUnlockAKey(aKey))
                {
                    // Key B is generated only after the engine's reply to key A verifies, and it
                    // overwrites aKey in place.
                    oUnlock.GenerateClientUnlockBKey(ref aKey);

                    //Send Unlock Token Key B
                    if (!oCBCDesigner2Unlock.UnlockB(ref aKey))
                    {
                        throw new Exception("The CBC Designer 2 could not be unlocked.");
                    }
                }
                else
                {
                    throw new Exception("The CBC Designer 2 could not be unlocked.");
                }
            }
            else
            {
                // Every failed step throws the same message, so callers cannot tell which step
                // failed.
                throw new Exception("The CBC Designer 2 could not be unlocked.");
            }
        }

        //===========================================================
        // Construction-Destruction
        ~CCBCDesigner()
        {
            // The finalizer only drops the reference; it makes no explicit release call on the COM
            // object.
            m_oCoCBCDesigner = null;
        }
    }
}
