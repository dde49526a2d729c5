/*
 * Holds three independent helpers: an event-argument type that carries a help identifier, an
 * abstract base that leaves every IDataOwner member to subclasses, and a validator that checks
 * typed text as a number. NumericValidator is used by setting Text, Description and the Allow
 * flags first, then calling one Verify method, then reading LastError after a false return. Each
 * Verify method first asks IsNumericallyVerifiable whether the text needs checking at all. Each
 * comparison method then runs Verify for the format rules before comparing values. LastError is
 * only written on failure and never cleared, so it can still hold an older message after a true
 * return.
 */
using System;
using BRASATEC.Forms;
using BRASATEC.Analysis.CBC;
using BRASATEC.Analysis;

namespace BRASATEC.ZaldeVia
{
   //==========================================================================================
   public class HelpChangedEventArgs : EventArgs
   {
      /// <summary>
      /// The identifier given to the constructor, returned as passed, so it is null if null was
      /// passed.
      /// </summary>
      public string HelpId
      {
         get { return m_strHelpId; }
      }

      private string m_strHelpId = "";

      public HelpChangedEventArgs(string strHelpId)
      {
         m_strHelpId = strHelpId;
      }
   }

   //==========================================================================================
   public abstract class ADataOwner : IDataOwner
   {
      #region Constructor
      //---------------------------------------------------------------------------------------
      protected ADataOwner()
      {
      }
      #endregion

      #region Properties
      //---------------------------------------------------------------------------------------
      public EDataCategory.Enum Category
      {
         // The private setter means only code inside ADataOwner itself can assign the category;
         // derived classes can only read it.
         get;
         private set;
      }
      #endregion

      #region IDataOwner
      //---------------------------------------------------------------------------------------
      public abstract System.Collections.Generic.List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName);

      /// <summary>
      /// Left to each concrete owner, as are the other two members, so ADataOwner supplies no
      /// behaviour of its own beyond Category.
      /// </summary>
      public abstract CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap);

      public abstract void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context);
      #endregion
   }

   //==========================================================================================
   public class NumericValidator
   {
      //-------------------------------------------------------------------
      public NumericValidator()
      {
         // All flags start restrictive, and the strings start empty rather than null, because
         // IsEmpty and IsScript call Text.Trim(), which would throw on a null Text.
         AllowDecimal  = false;
         AllowEmpty    = false;
         AllowNegative = false;
         AllowScript   = false;
         Description   = string.Empty;
         LastError     = string.Empty;
         Text          = string.Empty;
      }

      //-------------------------------------------------------------------
      public bool Verify()
      {
         // Returns true without setting LastError when the text is an allowed script or allowed
         // empty text, so the format checks below only see text that must be a plain number.
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         if ( !GlobalMethods.IsDouble( Text, false ) )
         {
            if ( AllowScript )
            {
               LastError = String.Format( "{0} is not valid.  Please enter a number or BRASATEC Script.  BRASATEC Script must begin with [% and end with %].", GetPrefix() );
            }
            else
            {
               LastError = String.Format( "{0} is not valid.  Please enter a number.", GetPrefix() );
            }
            return false;
         }

         // Any decimal point is reported when decimals are barred, so "12." is reported here as
         // well.
         if ( !AllowDecimal && Text.IndexOf( '.' ) != -1 )
         {
            LastError = String.Format( "{0} may not include decimals.", GetPrefix() );
            return false;
         }

         // Text is not trimmed here, so any leading characters before the sign move its position.
         // With negatives allowed, "--5" fails the first check because IndexOf and LastIndexOf
         // differ, and "5-" fails the second because the sign is at index 1.
         if ( AllowNegative )
         {
            if ( Text.IndexOf( '-' ) != Text.LastIndexOf( '-' ) )
            {
               LastError = String.Format( "{0} may not have more than one negative sign.", GetPrefix() );
               return false;
            }
            if ( Text.IndexOf( '-' ) > 0 )
            {
               LastError = String.Format( "{0} may not have a negative sign except as the first character.", GetPrefix() );
               return false;
            }
         }
         else if ( Text.IndexOf( '-' ) != -1 )
         {
            LastError = String.Format( "{0} may not include negatives.", GetPrefix() );
            return false;
         }

         // Commas are rejected by this separate check even when IsDouble has already accepted the
         // text.
         if ( Text.IndexOf( ',' ) != -1 )
         {
            LastError = String.Format( "{0} may not include commas.", GetPrefix() );
            return false;
         }

         // The group "before" captures the digits ahead of the decimal point: "123.45" gives
         // "123", ".5" gives "", and "1234567890.5" gives ten digits, which fails the nine-digit
         // limit. Capping the integer part at nine digits keeps whole numbers within Int32 range,
         // which the Convert.ToInt32(Text) calls below depend on.
         System.Text.RegularExpressions.Match oMatch = System.Text.RegularExpressions.Regex.Match( Text, "-?(?:(?:(?<before>\\d*)\\.\\d+)|(?<before>\\d+))" );
         if ( oMatch.Success && oMatch.Groups["before"].Value.Length > 9 )
         {
            LastError = String.Format( "{0} may not be more than {1} characters long.", GetPrefix(), 9 );
            return false;
         }

         return true;
      }

      //-------------------------------------------------------------------
      public bool VerifyBetween( double dMin, double dMax )
      {
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         // Verify is not called here directly because each bound check runs it. LastError
         // therefore comes from whichever bound fails first, with the lower bound tested first.
         if ( !VerifyGreaterThanOrEqual( dMin ) )
         {
            return false;
         }
         if ( !VerifyLessThanOrEqual( dMax ) )
         {
            return false;
         }

         return true;
      }

      //-------------------------------------------------------------------
      public bool VerifyNotBetween( double dMin, double dMax )
      {
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         if ( !Verify() )
         {
            return false;
         }

         // The value is rejected only when both bound checks pass. With min 1 and max 10, "5"
         // fails. "12" returns true, but VerifyLessThanOrEqual has already written its own message
         // into LastError, and the && skips the lower-bound check.
         if ( VerifyLessThanOrEqual( dMax ) && VerifyGreaterThanOrEqual( dMin ) )
         {
            LastError = String.Format( "{0} may not be between {1} and {2}.", GetPrefix(), dMin, dMax );
            return false;
         }

         return true;
      }

      //-------------------------------------------------------------------
      public bool VerifyEqual( double dValue )
      {
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         if ( !Verify() )
         {
            return false;
         }

         if ( AllowDecimal )
         {
            // With decimals allowed, the comparison is an exact double equality on the parsed
            // text, so values that differ only by rounding count as unequal.
            if ( GlobalMethods.StringToDouble( Text, false ) != dValue )
            {
               LastError = String.Format( "{0} must be equal to {1}.", GetPrefix(), dValue.ToFloatingPointString( 15 ) );
               return false;
            }
         }
         else
         {
            // Without decimals, both sides become Int32. Convert.ToInt32 on a double rounds to the
            // nearest even number at .5, so a bound of 2.5 compares as 2 and 3.5 compares as 4,
            // and the message shows that rounded number.
            if ( Convert.ToInt32( Text ) != Convert.ToInt32( dValue ) )
            {
               LastError = String.Format( "{0} must be equal to {1}.", GetPrefix(), Convert.ToInt32( dValue ) );
               return false;
            }
         }

         return true;
      }

      //-------------------------------------------------------------------
      public bool VerifyNotEqual( double dValue )
      {
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         if ( !Verify() )
         {
            return false;
         }

         if ( AllowDecimal )
         {
            if ( GlobalMethods.StringToDouble( Text, false ) == dValue )
            {
               LastError = String.Format( "{0} must not be equal to {1}.", GetPrefix(), dValue.ToFloatingPointString( 15 ) );
               return false;
            }
         }
         else
         {
            // Uses the same integer conversion as VerifyEqual, so with decimals barred, a dValue
            // of 4.6 blocks the text "5".
            if ( Convert.ToInt32( Text ) == Convert.ToInt32( dValue ) )
            {
               LastError = String.Format( "{0} must not be equal to {1}.", GetPrefix(), Convert.ToInt32( dValue ) );
               return false;
            }
         }

         return true;
      }

      //-------------------------------------------------------------------
      public bool VerifyGreaterThan( double dValue )
      {
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         if ( !Verify() )
         {
            return false;
         }

         if ( AllowDecimal )
         {
            if ( GlobalMethods.StringToDouble( Text, false ) <= dValue )
            {
               LastError = String.Format( "{0} must be greater than {1}.", GetPrefix(), dValue.ToFloatingPointString( 15 ) );
               return false;
            }
         }
         else
         {
            // With a bound of 2.5 and decimals barred, the bound becomes 2, so "3" passes.
            if ( Convert.ToInt32( Text ) <= Convert.ToInt32( dValue ) )
            {
               LastError = String.Format( "{0} must be greater than {1}.", GetPrefix(), Convert.ToInt32( dValue ) );
               return false;
            }
         }

         return true;
      }

      //-------------------------------------------------------------------
      public bool VerifyGreaterThanOrEqual( double dValue )
      {
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         if ( !Verify() )
         {
            return false;
         }

         if ( AllowDecimal )
         {
            if ( GlobalMethods.StringToDouble( Text, false ) < dValue )
            {
               LastError = String.Format( "{0} must be greater than or equal to {1}.", GetPrefix(), dValue.ToFloatingPointString( 15 ) );
               return false;
            }
         }
         else
         {
            // Same pattern as the other comparisons: the format is checked by Verify first, then
            // the inclusive lower bound is tested on either doubles or rounded integers.
            if ( Convert.ToInt32( Text ) < Convert.ToInt32( dValue ) )
            {
               LastError = String.Format( "{0} must be greater than or equal to {1}.", GetPrefix(), Convert.ToInt32( dValue ) );
               return false;
            }
         }

         return true;
      }

      //-------------------------------------------------------------------
      public bool VerifyLessThan( double dValue )
      {
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         if ( !Verify() )
         {
            return false;
         }

         if ( AllowDecimal )
         {
            if ( GlobalMethods.StringToDouble( Text, false ) >= dValue )
            {
               LastError = String.Format( "{0} must be less than {1}.", GetPrefix(), dValue.ToFloatingPointString( 15 ) );
               return false;
            }
         }
         else
         {
            // With decimals barred, a bound of 3.5 becomes 4, so "3" passes this strict less-than
            // test.
            if ( Convert.ToInt32( Text ) >= Convert.ToInt32( dValue ) )
            {
               LastError = String.Format( "{0} must be less than {1}.", GetPrefix(), Convert.ToInt32( dValue ) );
               return false;
            }
         }

         return true;
      }

      //-------------------------------------------------------------------
      public bool VerifyLessThanOrEqual( double dValue )
      {
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         if ( !Verify() )
         {
            return false;
         }

         if ( AllowDecimal )
         {
            if ( GlobalMethods.StringToDouble( Text, false ) > dValue )
            {
               LastError = String.Format( "{0} must be less than or equal to {1}.", GetPrefix(), dValue.ToFloatingPointString( 15 ) );
               return false;
            }
         }
         else
         {
            // VerifyBetween and VerifyNotBetween use this inclusive upper-bound check, so a value
            // equal to dMax counts as inside the range.
            if ( Convert.ToInt32( Text ) > Convert.ToInt32( dValue ) )
            {
               LastError = String.Format( "{0} must be less than or equal to {1}.", GetPrefix(), Convert.ToInt32( dValue ) );
               return false;
            }
         }

         return true;
      }

      //-------------------------------------------------------------------
      public bool VerifyZeroOrBetween( double dMin, double dMax )
      {
         if ( !IsNumericallyVerifiable() )
         {
            return true;
         }

         // Exact zero is accepted before any range test. For other values this call writes a "must
         // be equal to 0" message, which the range failure below overwrites.
         if ( VerifyEqual( 0.0 ) )
         {
            return true;
         }

         // Any failure here, including bad format, replaces LastError with the combined message.
         // With min 5 and max 10, "abc", "3" and "12" all report "must be either 0 or between 5
         // and 10".
         if ( !VerifyGreaterThanOrEqual( dMin ) || !VerifyLessThanOrEqual( dMax ) )
         {
            LastError = String.Format( "{0} must be either 0 or between {1} and {2}.", GetPrefix(), dMin.ToFloatingPointString( 15 ), dMax.ToFloatingPointString( 15 ) );
            return false;
         }
         return true;
      }

      //-------------------------------------------------------------------
      #region Properties
      public bool AllowDecimal
      {
         get;
         set;
      }

      public bool AllowEmpty
      {
         get;
         set;
      }

      public bool AllowNegative
      {
         get;
         set;
      }

      public bool AllowScript
      {
         get;
         set;
      }

      public string Description
      {
         get;
         set;
      }

      public string LastError
      {
         get;
         set;
      }

      public string Text
      {
         get;
         set;
      }
      #endregion

      //-------------------------------------------------------------------
      #region Auxiliary functions
      /// <summary>
      /// Gets the prefix, taking into affect whether or not the user filled in a
      /// description.
      /// </summary>
      /// <returns></returns>
      //-------------------------------------------------------------------
      private string GetPrefix()
      {
         // With a Description of "Age", messages begin "The value for 'Age'"; with none, they
         // begin "The value".
         if ( String.IsNullOrEmpty( Description ) )
         {
            return "The value";
         }
         return String.Format( "The value for '{0}'", Description );
      }

      //-------------------------------------------------------------------
      private bool IsEmpty()
      {
         // Trimming first makes whitespace-only text count as empty.
         return String.IsNullOrEmpty( Text.Trim() );
      }

      //-------------------------------------------------------------------
      private bool IsScript()
      {
         // The trimmed text is tested, so surrounding spaces do not stop script tags from being
         // recognised.
         return ScriptMethods.IsTaggedScript( Text.Trim() );
      }

      //-------------------------------------------------------------------
      private bool IsNumericallyVerifiable()
      {
         // Skipping requires both conditions. Script text with AllowScript false, or empty text
         // with AllowEmpty false, still goes through the numeric checks and is judged as a number.
         if ( IsScript() && AllowScript )
         {
            return false;
         }

         if ( IsEmpty() && AllowEmpty )
         {
            return false;
         }
         return true;
      }
      #endregion
   }
}
