/*
 * Looks up the licenses for each product through one shared license-manager object, turns each
 * license's size and type tags into numeric limits and flags, and exposes them through read-only
 * properties. Each product has its own dictionary indexed by Keys. The constructor and every
 * GetLicenseInfo call first reset all of them to demo values, then GetProductLicense supplies the
 * data that overwrites the entries of each product it finds. CheckLicense drives startup: it calls
 * GetLicenseInfo and, when nothing is licensed, cycles through a message box and the license form
 * until a license is found or the user picks demo or exit. UpdateLicenses reruns the lookup after
 * showing the form, and m_bHasPrompted keeps GetLicenseInfo from adding a registration prompt
 * while either flow has just shown that form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRASATEC.Application.Licensing;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Instances keep state between calls. The flags and dictionaries below are rewritten by each
    /// GetLicenseInfo run, so every property reflects the most recent lookup, or the demo defaults
    /// before the first one.
    /// </summary>
    public class CLicenseManager
    {
        /// <summary>
        /// Keys into the per-product dictionaries. Not every dictionary holds every key: each
        /// product's Set*Defaults method decides which keys exist. The Dictionary indexer throws
        /// KeyNotFoundException for a key that was never written, so a new property must read only
        /// keys that its product's defaults method writes.
        /// </summary>
        enum Keys
        {
            Attributes,
            Levels,
            Licensed,
            LicType,
            ProductName,
            Serial,
            Size,
            User,
        }

        #region Product IDs
        // fixed board size, net and cost calcs
        private const string ID_CBCLC = "LCL4";         // Legacy .NET CBC + LC + CC
        // respondent nariables allowed, not individual-level estimation
        private const string ID_CBCWeb = "CBCWEB8";     // CBC Web
        /// <summary>
        /// The six web IDs in this group are the ones GetUnlicensedMessage passes on. They are also
        /// the only products whose license sets IsLicensed in GetLicenseInfo.
        /// </summary>
        private const string ID_ACAWeb = "ACAWEB8";     // ACA Web
        private const string ID_CiWeb = "CIWWEB8";      // CheckIt Web
        private const string ID_MXDWeb = "MXDWEB8";     // MaxDiff Web
        private const string ID_CVAWeb = "CVAWEB8";     // CVA Web
        private const string ID_ACBCWeb = "ACBCWEB8";   // ACBC Web (.NET)
        // individual-level estimation only
        private const string ID_CBCHB = "CBCHB5";       // LightSpeed v5.x.x CBC/HB
        /// <summary>
        /// Licenses under these IDs and ID_CBCLC fill their own dictionaries, flags and
        /// registration state but never set IsLicensed. On their own they leave the manager in demo
        /// mode.
        /// </summary>
        private const string ID_ACAHB = "ACAHB32";      // ACA Web / HB
        private const string ID_CVAHB = "CVAHB8";       // CVA ACA Web / HB

        // subscription IDs
        private const string ID_CBCLC_Subscription = "LCLS";
        /// <summary>
        /// Each subscription ID pairs with one product ID above. GetProductLicense checks the
        /// subscription ID first and falls back to the standard ID when that lookup fails or the
        /// subscription is not valid.
        /// </summary>
        private const string ID_CBCWeb_Subscription = "CBCWEBS";
        private const string ID_ACAWeb_Subscription = "ACAWEBS";
        private const string ID_CiWeb_Subscription = "CIWWEBS";
        private const string ID_MXDWeb_Subscription = "MXDWEBS";
        private const string ID_CVAWeb_Subscription = "CVAWEBS";
        private const string ID_ACBCWeb_Subscription = "ACBCWEBS";
        private const string ID_CBCHB_Subscription = "CBCHBS";
        private const string ID_ACAHB_Subscription = "ACAHBS";
        private const string ID_CVAHB_Subscription = "CVAHBS";
        #endregion

        #region SIZE TAGS
        /// <summary>
        /// Size tags are compared with the size string returned by the license lookup, in each
        /// product's switch. Size_Academic and Size_Research appear in every product's switch and
        /// set the academic or research flags in most of them, while the product-specific tags set
        /// only limits. Size_ACA_10 and Size_CBC_10 hold the same text, but each is used in a
        /// different switch.
        /// </summary>
        const string Size_Academic = "Academic";
        const string Size_Research = "Academic Research";
        const string Size_Full = "Full";
        const string Size_ACA_10 = "10 Attributes";
        const string Size_ACA_30 = "30 Attributes";
        const string Size_CBC_10 = "10 Attributes";
        const string Size_CBC_ADM = "250 Attributes / ADM";
        const string Size_CiW_100 = "100 Data Fields";
        const string Size_CiW_500 = "500 Data Fields";
        const string Size_CiW_1000 = "1000 Data Fields";
        const string Size_CiW_Unlimited = "Unlimited";
        const string Size_MXD_30 = "30 Items";
        const string Size_MXD_500 = "500 Items";

        /// <summary>
        /// License type strings matter only in the Academic size case. There, Subscription sets
        /// IsAcademic and Standard sets IsLab, and any other type sets neither flag.
        /// </summary>
        const string Type_Subscription = "Subscription";
        const string Type_Standard = "Standard";
        #endregion

        #region SIZE CONSTANTS
        // CiW
        const int iSize_CiW_Lab = 500;
        /// <summary>
        /// The 50, 100, 500 and 1000 values plus Unlimited form the ladder that GetNextCiwSize
        /// climbs. Unlimited is int.MaxValue, and IsCiWUnlimited and GetNextCiwSize both test for
        /// it by equality.
        /// </summary>
        const int iSize_CiW_50 = 50;
        const int iSize_CiW_100 = 100;
        const int iSize_CiW_500 = 500;
        const int iSize_CiW_1000 = 1000;
        const int iSize_CiW_Unlimited = int.MaxValue;
        /// <summary>
        /// Demo value loaded by SetCiWDefaults. It equals iSize_CiW_50, so on a licensed study with
        /// no academic or research flag, GetNextCiwSize steps a demo size up to 100.
        /// </summary>
        const int iSize_CiW_Demo = 50;

        // ACA
        const int iSize_ACA_Lab = 10;
        /// <summary>
        /// ACA attribute limits. Demo (5) is the default, Academic and the 10-attribute tag give
        /// 10, and Research and the 30-attribute tag give 30. Levels keep iSize_ACA_Levs (15)
        /// because no license case writes Levels.
        /// </summary>
        const int iSize_ACA_10 = 10;
        const int iSize_ACA_30 = 30;
        const int iSize_ACA_Demo = 5;
        const int iSize_ACA_Levs = 15;

        // ACBC
        const int iSize_ACBC_Atts_Lab = 12;
        /// <summary>
        /// ACBC pairs. The Lab pair (12 attributes, 30 levels) goes with the Academic tag, the full
        /// pair (100, 250) with Research or Full, and the Demo pair (10, 15) is the default.
        /// </summary>
        const int iSize_ACBC_Levs_Lab = 30;
        const int iSize_ACBC_Atts = 100;
        const int iSize_ACBC_Levs = 250;
        const int iSize_ACBC_Atts_Demo = 10;
        const int iSize_ACBC_Levs_Demo = 15;

        // CBC
        const int iSize_CBC_Lab = 10;
        /// <summary>
        /// CBC limits. The Adm pair (250/250) is set for Research and the ADM tag. The Academic and
        /// 10-attribute cases write only attributes (10), so levels keep iSize_CBC_Levs (15) from
        /// the defaults.
        /// </summary>
        const int iSize_CBC_10 = 10;
        const int iSize_CBC_Atts_Adm = 250;
        const int iSize_CBC_Demo = 3;
        const int iSize_CBC_Levs = 15;
        const int iSize_CBC_Levs_Adm = 250;

        // CVA
        const int iSize_CVA_Lab = 10;
        /// <summary>
        /// CVA limits. Academic licenses get iSize_CVA_Lab (10) attributes, Research and Full get
        /// 30, and demo gets 3. Levels are never overwritten by a license and stay at 15.
        /// </summary>
        const int iSize_CVA = 30;
        const int iSize_CVA_Demo = 3;
        const int iSize_CVA_Levs = 15;

        // CVA/HB
        const int iSize_CVAHB = 30;
        /// <summary>
        /// Stored under Keys.Size in dictCvaHb: 10 for Academic and 30 for Research or Full.
        /// SetCvahbDefaults stores 0 instead of a demo limit.
        /// </summary>
        const int iSize_CVAHB_Lab = 10;

        // MaxDiff
        const int iSize_MaxDiff_Lab = 30;
        /// <summary>
        /// Stored under Keys.Size in dictMaxDiff. Academic and the 30-item tag give 30, Research
        /// and the 500-item tag give 500, and 20 is the demo default.
        /// </summary>
        const int iSize_MaxDiff_30 = 30;
        const int iSize_MaxDiff_500 = 500;
        const int iSize_MaxDiff_Demo = 20;
        #endregion

        // Dictionaries

        private readonly Dictionary<Keys, object> dictAca = new Dictionary<Keys, object>();
        /// <summary>
        /// One dictionary per product, all filled by the constructor. Values are stored boxed and
        /// converted back by the properties, so each value must convert to the type its property
        /// asks for: bool for Licensed, int for Attributes, Levels and Size, and string for the
        /// rest.
        /// </summary>
        private readonly Dictionary<Keys, object> dictAcaHb = new Dictionary<Keys, object>();
        private readonly Dictionary<Keys, object> dictAcbc = new Dictionary<Keys, object>();
        private readonly Dictionary<Keys, object> dictCbc = new Dictionary<Keys, object>();
        private readonly Dictionary<Keys, object> dictCbcHb = new Dictionary<Keys, object>();
        private readonly Dictionary<Keys, object> dictCbcLc = new Dictionary<Keys, object>();
        private readonly Dictionary<Keys, object> dictCiw = new Dictionary<Keys, object>();
        private readonly Dictionary<Keys, object> dictCva = new Dictionary<Keys, object>();
        private readonly Dictionary<Keys, object> dictCvaHb = new Dictionary<Keys, object>();
        private readonly Dictionary<Keys, object> dictMaxDiff = new Dictionary<Keys, object>();
        

        /// <summary>
        /// Library object used for every license lookup, subscription validity check and
        /// registration check. It also provides the license entry form and the unlicensed message
        /// text.
        /// </summary>
        private readonly CSSILicenseManager m_oBrasatecLicMgr = new CSSILicenseManager();
        /// <summary>
        /// Set while CheckLicense's entry loop or UpdateLicenses has just shown the license form,
        /// and cleared afterwards. While it is true, GetLicenseInfo skips its registration prompt,
        /// so the user is not sent to the form twice in a row.
        /// </summary>
        private bool m_bHasPrompted = false;

        /// <summary>
        /// Flags recomputed by GetLicenseInfo. IsCbcAdm comes from the Academic, Research and ADM
        /// cases of the CBC license. IsLab and IsAcademic come from Academic-size licenses of
        /// Standard and Subscription type, and IsResearch from Research-size ones. These flags
        /// accumulate across products, so one Academic Subscription license for any product makes
        /// IsAcademic true.
        /// </summary>
        public bool IsCbcAdm { get; private set; }
        public bool IsLab { get; private set; }
        public bool IsAcademic { get; private set; }
        public bool IsResearch { get; private set; }
        /// <summary>
        /// IsLicensed becomes true when any of the six web products is licensed. After
        /// GetLicenseInfo, IsDemo is its opposite; only the Exit choice in CheckLicense sets both
        /// to false.
        /// </summary>
        public bool IsLicensed { get; private set; }
        public bool IsDemo { get; private set; }

        #region License Properties
        // ACA
        public string AcaProductName
        {
            // Each property reads one key straight from its product's dictionary and converts it.
            // Values change only when GetLicenseInfo runs, and an unlicensed product returns its
            // demo defaults rather than throwing.
            get { return Convert.ToString(dictAca[Keys.ProductName]); }
        }
        public string AcaSerial
        {
            get { return Convert.ToString(dictAca[Keys.Serial]); }
        }
        public string AcaUser
        {
            get { return Convert.ToString(dictAca[Keys.User]); }
        }
        public bool IsAcaLicensed
        {
            // True only after a lookup found an ACA license; SetACADefaults resets Licensed to
            // false at the start of every lookup.
            get { return Convert.ToBoolean(dictAca[Keys.Licensed]); }
        }
        public int MaxAcaAtts
        {
            // 5 in demo, otherwise 10 or 30 depending on the size tag.
            get { return Convert.ToInt32(dictAca[Keys.Attributes]); }
        }
        public int MaxAcaLevs
        {
            // Always the default 15, since no ACA license case writes Levels.
            get { return Convert.ToInt32(dictAca[Keys.Levels]); }
        }

        // ACAHB
        public string AcaHbProductName
        {
            get { return Convert.ToString(dictAcaHb[Keys.ProductName]); }
        }
        public string AcaHbSerial
        {
            get { return Convert.ToString(dictAcaHb[Keys.Serial]); }
        }
        public string AcaHbUser
        {
            get { return Convert.ToString(dictAcaHb[Keys.User]); }
        }
        public bool IsAcaHbLicensed
        {
            // Does not feed IsLicensed, even when true.
            get { return Convert.ToBoolean(dictAcaHb[Keys.Licensed]); }
        }

        // ACBC
        public string AcbcProductName
        {
            get { return Convert.ToString(dictAcbc[Keys.ProductName]); }
        }
        public string AcbcSerial
        {
            get { return Convert.ToString(dictAcbc[Keys.Serial]); }
        }
        public string AcbcUser
        {
            get { return Convert.ToString(dictAcbc[Keys.User]); }
        }
        public bool IsAcbcLicensed
        {
            get { return Convert.ToBoolean(dictAcbc[Keys.Licensed]); }
        }
        public int MaxAcbcAtts
        {
            // 10 in demo, 12 for Academic, 100 for Research or Full.
            get { return Convert.ToInt32(dictAcbc[Keys.Attributes]); }
        }
        public int MaxAcbcLevs
        {
            // 15 in demo, 30 for Academic, 250 for Research or Full.
            get { return Convert.ToInt32(dictAcbc[Keys.Levels]); }
        }

        // CBC
        public string CbcProductName
        {
            get { return Convert.ToString(dictCbc[Keys.ProductName]); }
        }
        public string CbcSerial
        {
            get { return Convert.ToString(dictCbc[Keys.Serial]); }
        }
        public string CbcUser
        {
            get { return Convert.ToString(dictCbc[Keys.User]); }
        }
        public bool IsCbcLicensed
        {
            get { return Convert.ToBoolean(dictCbc[Keys.Licensed]); }
        }
        public int MaxCbcAtts
        {
            // 3 in demo, 10 for Academic or the 10-attribute tag, 250 for Research or ADM.
            get { return Convert.ToInt32(dictCbc[Keys.Attributes]); }
        }
        public int MaxCbcLevs
        {
            // 250 for ADM and Research licenses; otherwise the default 15.
            get { return Convert.ToInt32(dictCbc[Keys.Levels]); }
        }

        // CBCLC
        public string CbcLcProductName
        {
            get { return Convert.ToString(dictCbcLc[Keys.ProductName]); }
        }
        public string CbcLcSerial
        {
            get { return Convert.ToString(dictCbcLc[Keys.Serial]); }
        }
        public string CbcLcUser
        {
            get { return Convert.ToString(dictCbcLc[Keys.User]); }
        }
        public bool IsCbcLcLicensed
        {
            get { return Convert.ToBoolean(dictCbcLc[Keys.Licensed]); }
        }

        // CBCHB
        public string CbcHbProductName
        {
            get { return Convert.ToString(dictCbcHb[Keys.ProductName]); }
        }
        public string CbcHbSerial
        {
            get { return Convert.ToString(dictCbcHb[Keys.Serial]); }
        }
        public string CbcHbUser
        {
            get { return Convert.ToString(dictCbcHb[Keys.User]); }
        }
        public bool IsCbcHbLicensed
        {
            get { return Convert.ToBoolean(dictCbcHb[Keys.Licensed]); }
        }

        // CiW
        public string CiwProductName
        {
            get { return Convert.ToString(dictCiw[Keys.ProductName]); }
        }
        public string CiwSerial
        {
            get { return Convert.ToString(dictCiw[Keys.Serial]); }
        }
        public int CiwSize
        {
            // 50 in demo, and also 50 when another web product is licensed but CiW is not.
            // int.MaxValue means unlimited.
            get { return Convert.ToInt32(dictCiw[Keys.Size]); }
        }
        public string CiwUser
        {
            get { return Convert.ToString(dictCiw[Keys.User]); }
        }
        public bool IsCiwLicensed
        {
            get { return Convert.ToBoolean(dictCiw[Keys.Licensed]); }
        }
        public bool IsCiWUnlimited
        {
            // True for Research and Unlimited-tag licenses, since both store int.MaxValue.
            get { return CiwSize == iSize_CiW_Unlimited; }
        }

        // CVA
        public string CvaProductName
        {
            get { return Convert.ToString(dictCva[Keys.ProductName]); }
        }
        public string CvaSerial
        {
            get { return Convert.ToString(dictCva[Keys.Serial]); }
        }
        public string CvaUser
        {
            get { return Convert.ToString(dictCva[Keys.User]); }
        }
        public bool IsCvaLicensed
        {
            get { return Convert.ToBoolean(dictCva[Keys.Licensed]); }
        }
        public int MaxCvaAtts
        {
            // 3 in demo, 10 for Academic, 30 for Research or Full.
            get { return Convert.ToInt32(dictCva[Keys.Attributes]); }
        }
        public int MaxCvaLevs
        {
            get { return Convert.ToInt32(dictCva[Keys.Levels]); }
        }

        // CVAHB
        public string CvaHbProductName
        {
            get { return Convert.ToString(dictCvaHb[Keys.ProductName]); }
        }
        public string CvaHbSerial
        {
            get { return Convert.ToString(dictCvaHb[Keys.Serial]); }
        }
        public string CvaHbUser
        {
            get { return Convert.ToString(dictCvaHb[Keys.User]); }
        }
        public int CvaHbSize
        {
            // 0 when no CVA/HB license was found, otherwise 10 or 30.
            get { return Convert.ToInt32(dictCvaHb[Keys.Size]); }
        }
        public bool IsCvaHbLicensed
        {
            get { return Convert.ToBoolean(dictCvaHb[Keys.Licensed]); }
        }

        // MaxDiff
        public string MaxDiffProductName
        {
            get { return Convert.ToString(dictMaxDiff[Keys.ProductName]); }
        }
        public string MaxDiffSerial
        {
            get { return Convert.ToString(dictMaxDiff[Keys.Serial]); }
        }
        public int MaxDiffSize
        {
            // 20 in demo, otherwise 30 or 500 items.
            get { return Convert.ToInt32(dictMaxDiff[Keys.Size]); }
        }
        public string MaxDiffUser
        {
            get { return Convert.ToString(dictMaxDiff[Keys.User]); }
        }
        public bool IsMaxDiffLicensed
        {
            get { return Convert.ToBoolean(dictMaxDiff[Keys.Licensed]); }
        }       
        #endregion

        /// <summary>
        /// Fills every dictionary with demo defaults so each property can be read before any
        /// lookup. No license is checked until CheckLicense or UpdateLicenses runs.
        /// </summary>
        public CLicenseManager()
        {
            SetACADefaults();
            SetAcahbDefaults();
            SetACBCDefaults();
            SetCBCDefaults();
            SetCbchbDefaults();
            SetCbclcDefaults();
            SetCiWDefaults();
            SetCVADefaults();
            SetCvahbDefaults();
            SetMaxDiffDefaults();
        }

        /// <summary>
        /// Returns true once a license for any web product is found. On failure it asks the user to
        /// enter a license, run the demo or exit. Choosing entry shows the license form and
        /// retries, repeating until a lookup succeeds or another choice is made. Any exception is
        /// shown in a message box and yields false. The finally block restores the cursor and
        /// clears m_bHasPrompted on every path, including the early returns inside the loop.
        /// </summary>
        public bool CheckLicense()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // A failed GetLicenseInfo leaves IsDemo true and IsLicensed false, and the demo
                // paths below return that state unchanged.
                if (!GetLicenseInfo())
                {
                    Cursor.Current = Cursors.Default;
                    // Results are handled by the position of the button labels: 1 opens the entry
                    // loop and 3 exits. 2, or any other value, falls through to return IsLicensed,
                    // which is false here, with IsDemo still true.
                    int info = GlobalMethods.MsgBoxCustom(GetUnlicensedMessage(), MessageBoxIcon.Question, "&Enter License", "&Run Demo", "E&xit", 1);
                    if (info == 1)
                    {
                        // Set before the first form display, so the lookups inside the loop don't
                        // add a registration prompt on top of the form the user just closed.
                        m_bHasPrompted = true;
                        while (true)
                        {
                            m_oBrasatecLicMgr.DisplayLicenseManagerForm();
                            Cursor.Current = Cursors.WaitCursor;
                            // Success leaves the loop, and the return below then yields
                            // IsLicensed, which is true.
                            if (GetLicenseInfo())
                                break;
                            // The default cursor is restored before each message box, and the wait
                            // cursor is shown again only around the next lookup.
                            Cursor.Current = Cursors.Default;
                            info = GlobalMethods.MsgBoxCustom(GetUnlicensedMessage(), MessageBoxIcon.Question, "&Enter License", "&Run Demo", "E&xit", 1);
                            switch (info)
                            {
                            // Run Demo: IsLicensed is false and IsDemo is true from the failed
                            // lookup, so the caller sees demo mode.
                            case 2:
                                return IsLicensed;
                            case 3:
                                // Exit: clearing IsDemo as well lets the caller tell exit (both
                                // false) apart from demo (IsDemo true).
                                IsDemo = false;
                                IsLicensed = false;
                                return IsLicensed;
                            }
                        }
                    }
                    else if (info == 3)
                    {
                        // Exit on the first prompt gives the same both-false result as Exit inside
                        // the loop.
                        IsDemo = false;
                        IsLicensed = false;
                    }
                }
                return IsLicensed;
            }
            catch (Exception ex)
            {
                // GetLicenseInfo catches its own exceptions, so a bad license tag never reaches
                // this handler. Exceptions from the message boxes, the form or the message text
                // do.
                MessageBox.Show(ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                m_bHasPrompted = false;
            }
        }

        /// <summary>
        /// Maps the six web product IDs to their display labels and lets the license library
        /// compose the text. The HB, legacy and subscription IDs are not passed.
        /// </summary>
        private string GetUnlicensedMessage()
        {
            var arrProdIds = new Dictionary<string, string>
            {
                {ID_ACAWeb, "ACA"},
                {ID_ACBCWeb, "ACBC"},
                {ID_CBCWeb, "CBC"},
                {ID_CiWeb, "CiW"},
                {ID_CVAWeb, "CVA"},
                {ID_MXDWeb, "MaxDiff"}
            };
            return m_oBrasatecLicMgr.GetUnlicensedMessage(arrProdIds);
        }

        /// <summary>
        /// Shows the license form first, then reruns the lookup with m_bHasPrompted set, so no
        /// registration prompt follows the form. The boolean result is discarded; callers read the
        /// refreshed properties instead.
        /// </summary>
        public void UpdateLicenses()
        {
            m_oBrasatecLicMgr.DisplayLicenseManagerForm();
            m_bHasPrompted = true;
            Cursor.Current = Cursors.WaitCursor;
            GetLicenseInfo();
            m_bHasPrompted = false;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Returns the CiW size the next tier would give. Unlicensed studies and Lab or Academic
        /// users keep their current size, and Research users get unlimited. Otherwise the size
        /// steps 50 to 100 to 500 to 1000 to unlimited, and unlimited stays put. For example,
        /// CiwSize 100 on a licensed study with no academic or research flag returns 500. Lab and
        /// Academic are tested before Research, so when both kinds of flag are set, the current
        /// size wins.
        /// </summary>
        public int GetNextCiwSize(CStudy oStudy)
        {
            int nSize = CiwSize;
            if (!oStudy.IsLicensed())
                return nSize;
            if (IsLab || IsAcademic)
                return nSize;
            if (IsResearch)
                return iSize_CiW_Unlimited;
            switch (nSize)
            {
                case iSize_CiW_50:
                    return iSize_CiW_100;
                case iSize_CiW_100:
                    return iSize_CiW_500;
                case iSize_CiW_500:
                    return iSize_CiW_1000;
                case iSize_CiW_1000:
                    return iSize_CiW_Unlimited;
                case int.MaxValue:
                    return int.MaxValue;
            }
            // Sizes off the ladder, for example 200, give 0 rather than a larger tier.
            return 0;
        }

        /// <summary>
        /// Rebuilds all license state from scratch. It clears the flags, restores every dictionary
        /// to demo defaults, then checks each product in a fixed order and overwrites the entries
        /// of those found, and it returns IsLicensed. An unrecognised size tag throws inside the
        /// try, and the catch resets to demo and returns false, so one bad license discards the
        /// licenses already read in this call.
        /// </summary>
        bool GetLicenseInfo()
        {
            try
            {
                string strUser, strSerial, strSize, strType;
                bool bRegistered;
                bool bAllRegistered = true;
                // Resetting first means a license removed since the last call falls back to demo
                // values instead of keeping its old limits.
                IsLicensed = false;
                IsCbcAdm = false;
                IsLab = false;
                IsAcademic = IsResearch = false;
                IsDemo = true;
                SetACADefaults();
                SetAcahbDefaults();
                SetACBCDefaults();
                SetCBCDefaults();
                SetCbclcDefaults();
                SetCbchbDefaults();
                SetCiWDefaults();
                SetCVADefaults();
                SetCvahbDefaults();
                SetMaxDiffDefaults();

                // Each product block follows one pattern. It records serial, type and user, maps
                // the size tag to limits and flags, marks the dictionary licensed, and folds the
                // registration state into bAllRegistered. Only the ACA, ACBC, CBC, CVA, MaxDiff
                // and CiW blocks also set IsLicensed.
                if (GetProductLicense(ID_ACAWeb, ID_ACAWeb_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictAca[Keys.Serial] = strSerial;
                    dictAca[Keys.LicType] = strType;
                    dictAca[Keys.User] = strUser;

                    // Example: an Academic Subscription license sets Attributes to 10 and
                    // IsAcademic to true. Levels stays 15 from SetACADefaults because no case
                    // writes it.
                    switch (strSize)
                    {
                        case Size_Academic:
                            dictAca[Keys.Attributes] = iSize_ACA_10;
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            dictAca[Keys.Attributes] = iSize_ACA_30;
                            IsResearch = true;
                            break;
                        case Size_ACA_10:
                            dictAca[Keys.Attributes] = iSize_ACA_10;
                            break;
                        case Size_ACA_30:
                            dictAca[Keys.Attributes] = iSize_ACA_30;
                            break;
                        default:
                            // Caught by this method's own catch below, which turns the whole
                            // lookup into a demo result.
                            throw new Exception("Invalid ACA License");
                    }

                    dictAca[Keys.Licensed] = true;
                    IsLicensed = true;
                    // AND-ing keeps bAllRegistered true only if every license found so far is
                    // registered. Products that were not found leave it unchanged.
                    bAllRegistered &= bRegistered;
                }

                if (GetProductLicense(ID_ACBCWeb, ID_ACBCWeb_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictAcbc[Keys.Serial] = strSerial;
                    dictAcbc[Keys.LicType] = strType;
                    dictAcbc[Keys.User] = strUser;
                    // The Academic case here sets both attributes and levels, unlike ACA and CVA,
                    // where levels keep their defaults.
                    switch (strSize)
                    {
                        case Size_Academic:
                            dictAcbc[Keys.Attributes] = iSize_ACBC_Atts_Lab;	// 12
                            dictAcbc[Keys.Levels] = iSize_ACBC_Levs_Lab;		// 30
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            dictAcbc[Keys.Attributes] = iSize_ACBC_Atts;		// 100
                            dictAcbc[Keys.Levels] = iSize_ACBC_Levs;			// 250
                            IsResearch = true;
                            break;
                        case Size_Full:
                            dictAcbc[Keys.Attributes] = iSize_ACBC_Atts;		// 100
                            dictAcbc[Keys.Levels] = iSize_ACBC_Levs;			// 250
                            break;
                        default:
                            throw new Exception("Invalid ACBC License");
                    }

                    dictAcbc[Keys.Licensed] = true;
                    IsLicensed = true;
                    bAllRegistered &= bRegistered;
                }

                if (GetProductLicense(ID_CBCWeb, ID_CBCWeb_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictCbc[Keys.Serial] = strSerial;
                    dictCbc[Keys.LicType] = strType;
                    dictCbc[Keys.User] = strUser;
                    switch (strSize)
                    {
                        case Size_Academic:
                            dictCbc[Keys.Attributes] = iSize_CBC_10;		// 10
                            // Academic CBC licenses set IsCbcAdm too, while their attributes stay
                            // at 10 and levels at the default 15.
                            IsCbcAdm = true;
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            dictCbc[Keys.Attributes] = iSize_CBC_Atts_Adm;		// 250
                            dictCbc[Keys.Levels] = iSize_CBC_Levs_Adm;			// 250
                            IsCbcAdm = true;
                            IsResearch = true;
                            break;
                        case Size_CBC_10:
                            dictCbc[Keys.Attributes] = iSize_CBC_10;			// 10
                            break;
                        case Size_CBC_ADM:
                            dictCbc[Keys.Attributes] = iSize_CBC_Atts_Adm;		// 250
                            dictCbc[Keys.Levels] = iSize_CBC_Levs_Adm;			// 250
                            IsCbcAdm = true;
                            break;
                        default:
                            throw new Exception("Invalid CBC License");
                    }

                    dictCbc[Keys.Licensed] = true;
                    IsLicensed = true;
                    bAllRegistered &= bRegistered;
                }

                if (GetProductLicense(ID_CVAWeb, ID_CVAWeb_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictCva[Keys.Serial] = strSerial;
                    dictCva[Keys.LicType] = strType;
                    dictCva[Keys.User] = strUser;

                    switch (strSize)
                    {
                        case Size_Academic:
                            dictCva[Keys.Attributes] = iSize_CVA_Lab;			// 10
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            // Research and Full give the same 30 attributes; only Research also
                            // sets IsResearch.
                            dictCva[Keys.Attributes] = iSize_CVA;
                            IsResearch = true;
                            break;
                        case Size_Full:
                            dictCva[Keys.Attributes] = iSize_CVA;
                            break;
                        default:
                            throw new Exception("Invalid CVA License");
                    }

                    dictCva[Keys.Licensed] = true;
                    IsLicensed = true;
                    bAllRegistered &= bRegistered;
                }

                if (GetProductLicense(ID_MXDWeb, ID_MXDWeb_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictMaxDiff[Keys.Serial] = strSerial;
                    dictMaxDiff[Keys.LicType] = strType;
                    dictMaxDiff[Keys.User] = strUser;
                    // MaxDiff limits go under Keys.Size rather than Attributes, matching the
                    // MaxDiffSize property.
                    switch (strSize)
                    {
                        case Size_Academic:
                            dictMaxDiff[Keys.Size] = iSize_MaxDiff_30;		// 30
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            dictMaxDiff[Keys.Size] = iSize_MaxDiff_500;		// 500
                            IsResearch = true;
                            break;
                        case Size_MXD_30:
                            dictMaxDiff[Keys.Size] = iSize_MaxDiff_30;
                            break;
                        case Size_MXD_500:
                            dictMaxDiff[Keys.Size] = iSize_MaxDiff_500;
                            break;
                        default:
                            throw new Exception("Invalid MaxDiff License");
                    }

                    dictMaxDiff[Keys.Licensed] = true;
                    IsLicensed = true;
                    bAllRegistered &= bRegistered;
                }

                // When CiW has no license but one of the five web products checked before it does,
                // the else branch after this block sets Size to iSize_CiW_50. That equals the demo
                // value, and Licensed stays false, so CiW still reports unlicensed.
                if (GetProductLicense(ID_CiWeb, ID_CiWeb_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictCiw[Keys.Serial] = strSerial;
                    dictCiw[Keys.LicType] = strType;
                    dictCiw[Keys.User] = strUser;

                    // Academic CiW licenses get 500 data fields, and Research licenses get
                    // unlimited (int.MaxValue).
                    switch (strSize)
                    {
                        case Size_Academic:
                            dictCiw[Keys.Size] = iSize_CiW_500;		    // 500
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            dictCiw[Keys.Size] = iSize_CiW_Unlimited;	// unlimited
                            IsResearch = true;
                            break;
                        case Size_CiW_100:
                            dictCiw[Keys.Size] = iSize_CiW_100;		    // 100
                            break;
                        case Size_CiW_500:
                            dictCiw[Keys.Size] = iSize_CiW_500;		    // 500
                            break;
                        case Size_CiW_1000:
                            dictCiw[Keys.Size] = iSize_CiW_1000;		// 1000
                            break;
                        case Size_CiW_Unlimited:
                            dictCiw[Keys.Size] = iSize_CiW_Unlimited;	// unlimited
                            break;
                        default:
                            throw new Exception("Invalid CiW License");
                    }

                    dictCiw[Keys.Licensed] = true;
                    IsLicensed = true;
                    bAllRegistered &= bRegistered;
                }
                else if (IsLicensed)
                    dictCiw[Keys.Size] = iSize_CiW_50;	// 50

                // The ACA/HB, legacy CBC/LC and CBC/HB blocks set no limits, only their licensed
                // state, the academic and research flags, and registration. They leave IsLicensed
                // as the web products set it.
                if (GetProductLicense(ID_ACAHB, ID_ACAHB_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictAcaHb[Keys.Serial] = strSerial;
                    dictAcaHb[Keys.LicType] = strType;
                    dictAcaHb[Keys.User] = strUser;
                    switch (strSize)
                    {
                        case Size_Academic:
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            IsResearch = true;
                            break;
                        case Size_Full:
                            break;
                        default:
                            throw new Exception("Invalid ACA/HB License");
                    }
                    dictAcaHb[Keys.Licensed] = true;
                    bAllRegistered &= bRegistered;
                }

                if (GetProductLicense(ID_CBCLC, ID_CBCLC_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictCbcLc[Keys.Serial] = strSerial;
                    dictCbcLc[Keys.LicType] = strType;
                    dictCbcLc[Keys.User] = strUser;
                    switch (strSize)
                    {
                        case Size_Academic:
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            IsResearch = true;
                            break;
                        case Size_Full:
                            break;
                        default:
                            throw new Exception("Invalid CBC/LC License");
                    }
                    dictCbcLc[Keys.Licensed] = true;
                    bAllRegistered &= bRegistered;
                }
                if (GetProductLicense(ID_CBCHB, ID_CBCHB_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictCbcHb[Keys.Serial] = strSerial;
                    dictCbcHb[Keys.LicType] = strType;
                    dictCbcHb[Keys.User] = strUser;
                    switch (strSize)
                    {
                        case Size_Academic:
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            IsResearch = true;
                            break;
                        case Size_Full:
                            break;
                        default:
                            throw new Exception("Invalid CBC/HB License");
                    }
                    dictCbcHb[Keys.Licensed] = true;
                    bAllRegistered &= bRegistered;
                }
                // Stores a size rather than attributes: 10 for Academic and 30 for Research or
                // Full.
                if (GetProductLicense(ID_CVAHB, ID_CVAHB_Subscription, out strUser, out strSerial, out strSize, out strType, out bRegistered))
                {
                    dictCvaHb[Keys.Serial] = strSerial;
                    dictCvaHb[Keys.LicType] = strType;
                    dictCvaHb[Keys.User] = strUser;
                    switch (strSize)
                    {
                        case Size_Academic:
                            dictCvaHb[Keys.Size] = iSize_CVAHB_Lab;	// 10
                            if (strType == Type_Subscription)
                                IsAcademic = true;
                            else if (strType == Type_Standard)
                                IsLab = true;
                            break;
                        case Size_Research:
                            dictCvaHb[Keys.Size] = iSize_CVAHB;		// 30 
                            break;
                        case Size_Full:
                            dictCvaHb[Keys.Size] = iSize_CVAHB;		// 30
                            break;
                        default:
                            throw new Exception("Invalid CVA/HB License");
                    }
                    dictCvaHb[Keys.Licensed] = true;
                    bAllRegistered &= bRegistered;
                }

                // The registration prompt appears only while m_bHasPrompted is false, when at
                // least one web product is licensed and some license found in this call is
                // unregistered. The lookup is not repeated after the form, so any change made
                // there takes effect on the next call.
                if (!bAllRegistered && !m_bHasPrompted && IsLicensed)
                {
                    // A result of 1, the first button, opens the license form; any other result
                    // continues without it.
                    int nInfo = GlobalMethods.MsgBoxCustom("Would you like to register BRASATEC Web?", MessageBoxIcon.Question, "Yes, register now", "No, register later", "", 0);
                    if (nInfo == 1)
                        m_oBrasatecLicMgr.DisplayLicenseManagerForm();
                }
                // IsDemo ends as the opposite of IsLicensed; CheckLicense may later clear it for
                // the Exit choice.
                IsDemo = !IsLicensed;
                return IsLicensed;
            }
            catch
            {
                // Returns to the same demo values that the start of the try sets, and reports
                // failure.
                IsLicensed = false;
                IsCbcAdm = false;
                IsLab = false;
                IsDemo = true;
                SetACADefaults();
                SetAcahbDefaults();
                SetACBCDefaults();
                SetCBCDefaults();
                SetCbclcDefaults();
                SetCbchbDefaults();
                SetCiWDefaults();
                SetCVADefaults();
                SetCvahbDefaults();
                SetMaxDiffDefaults();
                return false;
            }
        }

        /// <summary>
        /// Looks up one product, preferring the subscription ID. The subscription counts only when
        /// its information is found and IsValidSubscription accepts its serial; otherwise the
        /// standard ID is tried. bRegistered comes from whichever ID succeeded. Returns false when
        /// neither is found, and callers then ignore the out values.
        /// </summary>
        bool GetProductLicense(string strProductId, string strSubscriptionProductId, out string strUser, out string strSerial, out string strSize, out string strType, out bool bRegistered)
        {
            // Out parameters must be assigned before they are passed by ref below. They start
            // empty and false, and the library calls may then fill them.
            strUser = strSerial = strSize = strType = "";
            bRegistered = false;
            bool bLicensed = false;
            // A subscription that is found but rejected, for example because its serial fails
            // IsValidSubscription, leaves bLicensed false, so the standard lookup below still
            // runs.
            if (m_oBrasatecLicMgr.GetLicenseInformation(strSubscriptionProductId, ref strUser, ref strSerial, ref strSize, ref strType))
                if (m_oBrasatecLicMgr.IsValidSubscription(strSubscriptionProductId, strSerial))
                {
                    bLicensed = true;
                    bRegistered = m_oBrasatecLicMgr.IsProductRegistered(strSubscriptionProductId);
                }
            if (!bLicensed)
            {
                if (m_oBrasatecLicMgr.GetLicenseInformation(strProductId, ref strUser, ref strSerial, ref strSize, ref strType))
                {
                    bLicensed = true;
                    bRegistered = m_oBrasatecLicMgr.IsProductRegistered(strProductId);
                }
            }
            return bLicensed;
        }

        /// <summary>
        /// ACA demo limits are 5 attributes and 15 levels. Serial, type and user are empty strings,
        /// so the string properties return empty text.
        /// </summary>
        private void SetACADefaults()
        {
            dictAca[Keys.Attributes] = iSize_ACA_Demo;
            dictAca[Keys.Levels] = iSize_ACA_Levs;
            dictAca[Keys.Licensed] = false;
            dictAca[Keys.ProductName] = "ACA";
            dictAca[Keys.Serial] = "";
            dictAca[Keys.LicType] = "";
            dictAca[Keys.User] = "";
        }

        /// <summary>
        /// The HB and legacy dictionaries carry no limit keys; only the licensed flag, name,
        /// serial, type and user entries exist for them.
        /// </summary>
        private void SetAcahbDefaults()
        {
            dictAcaHb[Keys.Licensed] = false;
            dictAcaHb[Keys.ProductName] = "ACA/HB";
            dictAcaHb[Keys.Serial] = "";
            dictAcaHb[Keys.LicType] = "";
            dictAcaHb[Keys.User] = "";
        }

        /// <summary>
        /// ACBC demo limits are 10 attributes and 15 levels.
        /// </summary>
        private void SetACBCDefaults()
        {
            dictAcbc[Keys.Attributes] = iSize_ACBC_Atts_Demo;
            dictAcbc[Keys.Levels] = iSize_ACBC_Levs_Demo;
            dictAcbc[Keys.Licensed] = false;
            dictAcbc[Keys.ProductName] = "ACBC";
            dictAcbc[Keys.Serial] = "";
            dictAcbc[Keys.LicType] = "";
            dictAcbc[Keys.User] = "";
        }

        /// <summary>
        /// CBC demo limits are 3 attributes and 15 levels.
        /// </summary>
        private void SetCBCDefaults()
        {
            dictCbc[Keys.Attributes] = iSize_CBC_Demo;
            dictCbc[Keys.Levels] = iSize_CBC_Levs;
            dictCbc[Keys.Licensed] = false;
            dictCbc[Keys.ProductName] = "CBC";
            dictCbc[Keys.Serial] = "";
            dictCbc[Keys.LicType] = "";
            dictCbc[Keys.User] = "";
        }

        private void SetCbclcDefaults()
        {
            dictCbcLc[Keys.Licensed] = false;
            dictCbcLc[Keys.ProductName] = "CBC/LC";
            dictCbcLc[Keys.Serial] = "";
            dictCbcLc[Keys.LicType] = "";
            dictCbcLc[Keys.User] = "";
        }

        private void SetCbchbDefaults()
        {
            dictCbcHb[Keys.Licensed] = false;
            dictCbcHb[Keys.ProductName] = "CBC/HB";
            dictCbcHb[Keys.Serial] = "";
            dictCbcHb[Keys.LicType] = "";
            dictCbcHb[Keys.User] = "";
        }

        /// <summary>
        /// The CiW demo size is 50, the bottom of the GetNextCiwSize ladder.
        /// </summary>
        private void SetCiWDefaults()
        {
            dictCiw[Keys.Licensed] = false;
            dictCiw[Keys.ProductName] = "CiW";
            dictCiw[Keys.Serial] = "";
            dictCiw[Keys.Size] = iSize_CiW_Demo;
            dictCiw[Keys.LicType] = "";
            dictCiw[Keys.User] = "";
        }

        /// <summary>
        /// CVA demo limits are 3 attributes and 15 levels.
        /// </summary>
        private void SetCVADefaults()
        {
            dictCva[Keys.Attributes] = iSize_CVA_Demo;
            dictCva[Keys.Levels] = iSize_CVA_Levs;
            dictCva[Keys.Licensed] = false;
            dictCva[Keys.ProductName] = "CVA";
            dictCva[Keys.Serial] = "";
            dictCva[Keys.LicType] = "";
            dictCva[Keys.User] = "";
        }

        /// <summary>
        /// Unlike the other sized products, the default Size here is 0 rather than a demo limit.
        /// </summary>
        private void SetCvahbDefaults()
        {
            dictCvaHb[Keys.Licensed] = false;
            dictCvaHb[Keys.ProductName] = "CVA/HB";
            dictCvaHb[Keys.Serial] = "";
            dictCvaHb[Keys.Size] = 0;
            dictCvaHb[Keys.LicType] = "";
            dictCvaHb[Keys.User] = "";
        }

        /// <summary>
        /// The MaxDiff demo size is 20 items.
        /// </summary>
        private void SetMaxDiffDefaults()
        {
            dictMaxDiff[Keys.Licensed] = false;
            dictMaxDiff[Keys.ProductName] = "MaxDiff";
            dictMaxDiff[Keys.Serial] = "";
            dictMaxDiff[Keys.Size] = iSize_MaxDiff_Demo;
            dictMaxDiff[Keys.LicType] = "";
            dictMaxDiff[Keys.User] = "";
        }
    }
}
