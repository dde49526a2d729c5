/*
 * Two cell types, derived from the FarPoint currency and number types, that also implement
 * IOOXmlSupport and return fixed Excel formatting: a decimal number format for the currency type,
 * an integer format for the number type, horizontal text and no rotation. IsEquals decides
 * equality by type alone, so any two instances of the same class compare equal.
 */
namespace BRASATEC.ZaldeVia
{
    using FarPoint.Win;
    using FarPoint.Win.Spread.CellType;

    internal class BrasatecExcelCurrencyCellType : CurrencyCellType, IOOXmlSupport
    {
        public BrasatecExcelCurrencyCellType()
        {
        }

        public bool IsEquals(object cellType)
        {
            return (cellType is BrasatecExcelCurrencyCellType);
        }

        public object ExcelGetValue
        {
            get
            {
                return null;
            }
        }

        public string ExcelNumberFormat
        {
            get
            {
                // Shows at least one integer digit and two decimals; further decimal places appear
                // only when they are not zero.
                return "###0.00##############";
            }
        }

        public TextOrientation ExcelTextOrientation
        {
            get
            {
                return TextOrientation.TextHorizontal;
            }
        }

        public double ExcelTextRotationAngle
        {
            get
            {
                return 0.0;
            }
        }
    }

    internal class BrasatecExcelNumberCellType : NumberCellType, IOOXmlSupport
    {
        public BrasatecExcelNumberCellType()
        {
        }

        public bool IsEquals(object cellType)
        {
            return (cellType is BrasatecExcelNumberCellType);
        }

        public object ExcelGetValue
        {
            get
            {
                return null;
            }
        }

        public string ExcelNumberFormat
        {
            get
            {
                // Whole numbers only, with no thousands separator.
                return "0";
            }
        }

        public TextOrientation ExcelTextOrientation
        {
            get
            {
                return TextOrientation.TextHorizontal;
            }
        }

        public double ExcelTextRotationAngle
        {
            get
            {
                return 0.0;
            }
        }
    }
}
