/*
 * Holds the summed-price settings of an exercise, mostly as text that may contain script
 * expressions, and moves them between the study file, a PriceFormat question object, verification
 * results, clones and .NET serialization. Load reads a version line and either reads the current
 * layout or, for version 1, asks CStudyFile.ShouldConvert and reads an extra price attribute index
 * that it caches for a later conversion event. Save always writes the current layout, so Save and
 * ReadStudyFileCurrentVersion must list the fields in the same order, as GetObjectData and the
 * serialization constructor must agree on key names.
 */
namespace BRASATEC.ZaldeVia
{
	using System;

	using System.Runtime.Serialization;

	/// <summary>
	/// Summary description for CSummedPricing.
	/// </summary>
	[Serializable]
	public class CSummedPricing : StorableModel<CSummedPricing>
	{
		/// <summary>
		/// Version line written before the fields; Load accepts this and 1.
		/// </summary>
		private const int CurrentVersion = 2;
		/// <summary>
		/// StudyVerify warns when the above and below percentages sum to less than this; the
		/// defaults 30 + 30 = 60 pass, 20 + 25 = 45 warns.
		/// </summary>
		private const double MinTotalPriceVariationWarning = 50d;

		/// <summary>
		/// Like the other string settings it is checked by VerifyNumericExpression against the
		/// symbol tables and passed through ScriptMethods.STEP for output.
		/// </summary>
		public string AddToRounded
		{
			get;
			set;
		}

		public string BasePrice
		{
			get;
			set;
		}

		/// <summary>
		/// Percent ranges above and below the summed price; they enter the low-variation check only
		/// when both parse as plain numbers.
		/// </summary>
		public string PriceVariationAbove
		{
			get;
			set;
		}

		public string PriceVariationBelow
		{
			get;
			set;
		}

		public string PriceRounding
		{
			get;
			set;
		}

		/// <summary>
		/// Empty omits both the symbol and its position from the question object.
		/// </summary>
		public string CurrencySymbol
		{
			get;
			set;
		}

		public ECurrencySymbolPosition.Enum CurrencySymbolPosition {get;set;}

		/// <summary>
		/// One-based number of the Unacceptable question where the price rule starts; used only
		/// with UsePriceInUnacceptables and verified against NumUnacceptables.
		/// </summary>
		public int PriceUnacceptableBegin
		{
			get;
			set;
		}

		public string PriceUnacceptableLabel
		{
			get;
			set;
		}

		/// <summary>
		/// Empty omits thousand_separator from the question object.
		/// </summary>
		public string ThousandsSeparator
		{
			get;
			set;
		}

		/// <summary>
		/// Gates decimal_separator and number_decimals in the output and their checks in
		/// StudyVerify.
		/// </summary>
		public bool ShowDecimals
		{
			get;
			set;
		}

		public string DecimalSeparator
		{
			get;
			set;
		}

		public string NumDecimals
		{
			get;
			set;
		}

		/// <summary>
		/// Gates price_rule_begin and price_rule_text in the output and the Unacceptables checks.
		/// </summary>
		public bool UsePriceInUnacceptables
		{
			get;
			set;
		}

		/// <summary>
		/// Builds a PriceFormat question object; lPriceAttIdx is zero-based and written one-based,
		/// so index 0 becomes price_attribute 1. Text settings go through ESTEP and numeric ones
		/// through STEP; optional entries are added only when their setting is non-empty or
		/// enabled.
		/// </summary>
		public IQstItem GetQstObject(int lPriceAttIdx, CSymbolTables oSymbolTables)
		{
			CQstItemFactory factory = new CQstItemFactory();

			CQstObject pricing = new CQstObject();
			pricing.QstType = "PriceFormat";
			pricing.AddItem("price_attribute", factory.GetNewLong(lPriceAttIdx + 1));

			if (this.CurrencySymbol != "")
			{
				pricing.AddItem("currency_symbol", factory.GetNewString(ScriptMethods.ESTEP(this.CurrencySymbol, oSymbolTables)));
				// Any position other than BEFORE is written as right.
				if (this.CurrencySymbolPosition == ECurrencySymbolPosition.Enum.BEFORE)
				{
					pricing.AddItem("currency_position", factory.GetNewString("left"));
				}
				else
				{
					pricing.AddItem("currency_position", factory.GetNewString("right"));
				}
			}

			pricing.AddItem("base_price", factory.GetNewString(ScriptMethods.STEP(this.BasePrice, oSymbolTables)));
			if (this.ThousandsSeparator != "")
			{
				pricing.AddItem("thousand_separator", factory.GetNewString(ScriptMethods.ESTEP(this.ThousandsSeparator, oSymbolTables)));
			}
			if (this.ShowDecimals)
			{
				pricing.AddItem("decimal_separator", factory.GetNewString(ScriptMethods.ESTEP(this.DecimalSeparator, oSymbolTables)));
				pricing.AddItem("number_decimals", factory.GetNewString(ScriptMethods.STEP(this.NumDecimals, oSymbolTables)));
			}
			pricing.AddItem("price_variation_above", factory.GetNewString(ScriptMethods.STEP(this.PriceVariationAbove, oSymbolTables)));
			pricing.AddItem("price_variation_below", factory.GetNewString(ScriptMethods.STEP(this.PriceVariationBelow, oSymbolTables)));
			pricing.AddItem("round_to", factory.GetNewString(ScriptMethods.STEP(this.PriceRounding, oSymbolTables)));
			pricing.AddItem("add_after_round", factory.GetNewString(ScriptMethods.STEP(this.AddToRounded, oSymbolTables)));
			if (this.UsePriceInUnacceptables)
			{
				pricing.AddItem("price_rule_begin", factory.GetNewLong(this.PriceUnacceptableBegin));
				pricing.AddItem("price_rule_text", factory.GetNewString(ScriptMethods.ESTEP(this.PriceUnacceptableLabel, oSymbolTables)));
			}

			return pricing;
		}

		/// <summary>
		/// Reads the object's version line and picks a reader; unknown versions fail with the
		/// stream's line number. A version-1 object needs conversion, so the user is asked first,
		/// and a No aborts the whole load with StudyConversionCancelException.
		/// </summary>
		public void Load(CStudyFile oStudyFile, int lExerciseId)
		{
			int lStudyFileVersion = oStudyFile.Stream.ReadLineInt32();

			Action<CStudyFile> performLoad = null;
			Action<CStudyFile, int> performLoad1 = null;
			bool convert = true;

			switch (lStudyFileVersion)
			{
				case 1:
					performLoad1 = ReadStudyFileVersion1;
					break;

				case CurrentVersion:
					performLoad = ReadStudyFileCurrentVersion;
					convert = false;
					break;

				default:
					throw (new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line)));
			}

			// ShouldConvert returns true at once if the user already agreed for this study.
			if (convert && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			if (convert)
			{
				performLoad1(oStudyFile, lExerciseId);
			}
			else
			{
				performLoad(oStudyFile);
			}
		}

		/// <summary>
		/// Writes the version, then fourteen fields in a fixed order with the enum as its integer
		/// value; ReadStudyFileCurrentVersion must read them in exactly this order.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine(CurrentVersion);

			oStudyFile.Stream.WriteTextBlock(this.BasePrice);
			oStudyFile.Stream.WriteTextBlock(this.PriceVariationAbove);
			oStudyFile.Stream.WriteTextBlock(this.PriceVariationBelow);
			oStudyFile.Stream.WriteTextBlock(this.PriceRounding);
			oStudyFile.Stream.WriteTextBlock(this.AddToRounded);
			oStudyFile.Stream.WriteLine(this.UsePriceInUnacceptables);
			oStudyFile.Stream.WriteLine(this.PriceUnacceptableBegin);
			oStudyFile.Stream.WriteTextBlock(this.PriceUnacceptableLabel);
			oStudyFile.Stream.WriteTextBlock(this.CurrencySymbol);
			oStudyFile.Stream.WriteLine((int)this.CurrencySymbolPosition);
			oStudyFile.Stream.WriteTextBlock(this.ThousandsSeparator);
			oStudyFile.Stream.WriteLine(this.ShowDecimals);
			oStudyFile.Stream.WriteTextBlock(this.DecimalSeparator);
			oStudyFile.Stream.WriteTextBlock(this.NumDecimals);
		}

		/// <summary>
		/// Stores the fields under names the serialization constructor reads back; renaming a key
		/// breaks reading previously serialized data.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue( "BasePrice", this.BasePrice );
			info.AddValue( "PriceVariationAbove", this.PriceVariationAbove );
			info.AddValue( "PriceVariationBelow", this.PriceVariationBelow );
			info.AddValue( "PriceRounding", this.PriceRounding );
			info.AddValue( "AddToRounded", this.AddToRounded );
			info.AddValue( "UsePriceInUnacceptables", this.UsePriceInUnacceptables );
			info.AddValue( "PriceUnacceptableBegin", this.PriceUnacceptableBegin );
			info.AddValue( "PriceUnacceptableLabel", this.PriceUnacceptableLabel );
			info.AddValue( "CurrencySymbol", this.CurrencySymbol );
			info.AddValue( "CurrencySymbolPosition", this.CurrencySymbolPosition );
			info.AddValue( "ThousandsSeparator", this.ThousandsSeparator );
			info.AddValue( "ShowDecimals", this.ShowDecimals );
			info.AddValue( "DecimalSeparator", this.DecimalSeparator );
			info.AddValue( "NumDecimals", this.NumDecimals );
		}

		/// <summary>
		/// Reads the current layout in the same order Save writes it.
		/// </summary>
		private new void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			this.BasePrice = oStudyFile.Stream.ReadTextBlock();
			this.PriceVariationAbove = oStudyFile.Stream.ReadTextBlock();
			this.PriceVariationBelow = oStudyFile.Stream.ReadTextBlock();
			this.PriceRounding = oStudyFile.Stream.ReadTextBlock();
			this.AddToRounded = oStudyFile.Stream.ReadTextBlock();
			this.UsePriceInUnacceptables = oStudyFile.Stream.ReadLineBoolean();
			this.PriceUnacceptableBegin = oStudyFile.Stream.ReadLineInt32();
			this.PriceUnacceptableLabel = oStudyFile.Stream.ReadTextBlock();
			this.CurrencySymbol = oStudyFile.Stream.ReadTextBlock();
			this.CurrencySymbolPosition = (ECurrencySymbolPosition.Enum)oStudyFile.Stream.ReadLineInt32();
			this.ThousandsSeparator = oStudyFile.Stream.ReadTextBlock();
			this.ShowDecimals = oStudyFile.Stream.ReadLineBoolean();
			this.DecimalSeparator = oStudyFile.Stream.ReadTextBlock();
			this.NumDecimals = oStudyFile.Stream.ReadTextBlock();
		}

		/// <summary>
		/// The version-1 layout is the current one preceded by the price attribute index, cached
		/// under the summed-price key plus the exercise id, e.g. exercise 3 gives the key with "3"
		/// appended; a null entry keyed by CONVERT_ACBC_ATTRIBUTES lets CStudyFile.Load raise that
		/// event once the study is read.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile, int lExerciseId)
		{
			// THIS DATA IS CACHED FOR LATER MOVEMENT INTO WEB CHECK ATTRIBUTES
			int lPriceAttributeIdx = oStudyFile.Stream.ReadLineInt32();
			if (!oStudyFile.GetConversionCacheExists(((int)EEventMessage.Enum.CONVERT_ACBC_ATTRIBUTES).ToString()))
			{
				oStudyFile.AddConversionCacheItem(((int)EEventMessage.Enum.CONVERT_ACBC_ATTRIBUTES).ToString(), null);
			}
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ACBC_SUMMED_PRICE_ATT + lExerciseId, lPriceAttributeIdx);

			this.BasePrice = oStudyFile.Stream.ReadTextBlock();
			this.PriceVariationAbove = oStudyFile.Stream.ReadTextBlock();
			this.PriceVariationBelow = oStudyFile.Stream.ReadTextBlock();
			this.PriceRounding = oStudyFile.Stream.ReadTextBlock();
			this.AddToRounded = oStudyFile.Stream.ReadTextBlock();
			this.UsePriceInUnacceptables = oStudyFile.Stream.ReadLineBoolean();
			this.PriceUnacceptableBegin = oStudyFile.Stream.ReadLineInt32();
			this.PriceUnacceptableLabel = oStudyFile.Stream.ReadTextBlock();

			this.CurrencySymbol = oStudyFile.Stream.ReadTextBlock();
			this.CurrencySymbolPosition = (ECurrencySymbolPosition.Enum)oStudyFile.Stream.ReadLineInt32();
			this.ThousandsSeparator = oStudyFile.Stream.ReadTextBlock();
			this.ShowDecimals = oStudyFile.Stream.ReadLineBoolean();
			this.DecimalSeparator = oStudyFile.Stream.ReadTextBlock();
			this.NumDecimals = oStudyFile.Stream.ReadTextBlock();
		}

		/// <summary>
		/// Adds verification results for each setting, labelled with strPrefix plus "Pricing - "
		/// and the field name; decimal and Unacceptables checks run only when enabled.
		/// </summary>
		public void StudyVerify(CAcbcExercise oExercise, CSymbolTables oSymbolTables,
			CVerifyResultCollection oResults, string strPrefix)
		{
			strPrefix += "Pricing - ";

			ScriptMethods.VerifyNumericExpression(BasePrice, oSymbolTables, oResults, strPrefix + "Base Price - ");
			ScriptMethods.VerifyNumericExpression(PriceVariationAbove, oSymbolTables,
				oResults, strPrefix + "% Above Summed Price - ");
			ScriptMethods.VerifyNumericExpression(PriceVariationBelow, oSymbolTables,
				oResults, strPrefix + "% Below Summed Price - ");
			double lat, lbt;
			// Only plain numbers are summed; if either side is an expression this warning is
			// skipped.
			if (GlobalMethods.IsDouble(PriceVariationAbove,out lat,false) &&
				GlobalMethods.IsDouble(PriceVariationBelow,out lbt,false) &&
				(lat + lbt < MinTotalPriceVariationWarning))
			{
				CVerifyResult oResult = new CVerifyResult();
				oResult.ErrorLevel = 1;
				oResult.ErrorMessage = strPrefix +@"% Above/Below Summed Price - " + string.Format("You have chosen a relatively low amount of random variation to apply to summed price (% Above + % Below < {0}).  Your estimates for price may have low precision, depending on the size of the \"base price\" relative to your \"level-based prices.\"  Please refer to the Help Documentation for Summed Pricing for more information.  You may also refer to the article entitled: \"Three Ways to Treat Overall Price in Conjoint Analysis\" (available in the Technical Papers Library at www.contosolabs.example) for guidance regarding an appropriate degree of random price variation for your study.", MinTotalPriceVariationWarning);
				oResults.Add(oResult);
			}

			ScriptMethods.VerifyNumericExpression(PriceRounding, oSymbolTables,
				oResults, strPrefix + "Round to Nearest - ");
			ScriptMethods.VerifyNumericExpression(AddToRounded, oSymbolTables,
				oResults, strPrefix + "Add to Rounded Price - ");

			if (UsePriceInUnacceptables)
			{
				// Price in Unacceptables with no Unacceptable questions is an error; otherwise the
				// start number must fall within them, e.g. with 3 questions a start of 5 is
				// reported.
				if (oExercise.DesignParams.NumUnacceptables == 0)
				{
					var result = new CVerifyResult
					{
						ErrorLevel = 2,
						ErrorMessage = strPrefix + "Price in Unacceptables - " +
						    "Using Price in Unacceptables is not permitted when no Unacceptable questions exist."
					};
					oResults.Add(result);
				}
				else
				{
					NumericValidator numValidator = new NumericValidator
					{
						AllowDecimal = false,
						AllowEmpty = false,
						AllowNegative = false,
						Text = PriceUnacceptableBegin.ToString()
					};
					if(!numValidator.VerifyBetween(1, oExercise.DesignParams.NumUnacceptables))
					{
						CVerifyResult result = new CVerifyResult()
						{
							ErrorLevel = 2,
							ErrorMessage = strPrefix + "Price in Unacceptables - " +
							string.Format("The beginning Unacceptable question number " +
							"must be between one and the number of Unacceptable questions ({0}).",
							oExercise.DesignParams.NumUnacceptables)
						};
						oResults.Add(result);
					}
				}

				ScriptMethods.VerifyScriptInText(PriceUnacceptableLabel, oSymbolTables,
					oResults, strPrefix + "Label for Price in Unacceptables - ");
			}

			ScriptMethods.VerifyScriptInText(CurrencySymbol, oSymbolTables,
				oResults, strPrefix + "Currency Symbol - ");
			ScriptMethods.VerifyScriptInText(ThousandsSeparator, oSymbolTables,
				oResults, strPrefix + "Thousands Separator - ");
			if (ShowDecimals)
			{
				ScriptMethods.VerifyScriptInText(DecimalSeparator, oSymbolTables,
					oResults, strPrefix + "Decimal Separator - ");
				ScriptMethods.VerifyNumericExpression(NumDecimals, oSymbolTables,
					oResults, strPrefix + "Number of Decimals - ");
			}
		}

		#region ICloneable Members

		/// <summary>
		/// Copies all fourteen settings; they are strings, a bool, an int and an enum, so the clone
		/// shares nothing mutable.
		/// </summary>
		public override CSummedPricing Clone()
		{
			CSummedPricing clone = new CSummedPricing();
			clone.BasePrice = this.BasePrice;
			clone.PriceVariationAbove = this.PriceVariationAbove;
			clone.PriceVariationBelow = this.PriceVariationBelow;
			clone.PriceRounding = this.PriceRounding;
			clone.AddToRounded = this.AddToRounded;
			clone.CurrencySymbol = this.CurrencySymbol;
			clone.CurrencySymbolPosition = this.CurrencySymbolPosition;
			clone.ThousandsSeparator = this.ThousandsSeparator;
			clone.ShowDecimals = this.ShowDecimals;
			clone.DecimalSeparator = this.DecimalSeparator;
			clone.NumDecimals = this.NumDecimals;
			clone.UsePriceInUnacceptables = this.UsePriceInUnacceptables;
			clone.PriceUnacceptableBegin = this.PriceUnacceptableBegin;
			clone.PriceUnacceptableLabel = this.PriceUnacceptableLabel;
			return clone;
		}

		#endregion

		/// <summary>
		/// Defaults: base price 0, 30% variation each way, rounding to 1, "$" before the price,
		/// comma thousands separator, decimals hidden.
		/// </summary>
		public CSummedPricing()
		{
			this.BasePrice = "0";
			this.PriceVariationAbove = "30";
			this.PriceVariationBelow = "30";
			this.PriceRounding = "1";
			this.AddToRounded = "0";
			this.UsePriceInUnacceptables = false;
			this.PriceUnacceptableBegin = 2;
			this.PriceUnacceptableLabel = "More than";
			this.CurrencySymbol = "$";
			this.CurrencySymbolPosition = ECurrencySymbolPosition.Enum.BEFORE;
			this.ThousandsSeparator = ",";
			this.ShowDecimals = false;
			this.DecimalSeparator = ".";
			this.NumDecimals = "2";
		}

		/// <summary>
		/// Keys must match those written by GetObjectData; the position is read back as the enum
		/// type.
		/// </summary>
		public CSummedPricing(SerializationInfo info, StreamingContext context)
		{
			this.BasePrice = info.GetString( "BasePrice");
			this.PriceVariationAbove = info.GetString( "PriceVariationAbove");
			this.PriceVariationBelow = info.GetString( "PriceVariationBelow");
			this.PriceRounding = info.GetString("PriceRounding");
			this.AddToRounded = info.GetString( "AddToRounded");
			this.UsePriceInUnacceptables = info.GetBoolean( "UsePriceInUnacceptables");
			this.PriceUnacceptableBegin = info.GetInt32( "PriceUnacceptableBegin");
			this.PriceUnacceptableLabel = info.GetString("PriceUnacceptableLabel");
			this.CurrencySymbol = info.GetString( "CurrencySymbol");
			this.CurrencySymbolPosition = (ECurrencySymbolPosition.Enum)info.GetValue( "CurrencySymbolPosition", typeof(ECurrencySymbolPosition.Enum));
			this.ThousandsSeparator = info.GetString( "ThousandsSeparator");
			this.ShowDecimals = info.GetBoolean( "ShowDecimals");
			this.DecimalSeparator = info.GetString( "DecimalSeparator");
			this.NumDecimals = info.GetString( "NumDecimals");
		}
	}
}
