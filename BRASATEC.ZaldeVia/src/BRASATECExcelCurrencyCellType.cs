/*
 * Currency cell type for the spread grid that also supplies Excel export settings: a fixed number
 * format and horizontal, unrotated text.
 */
namespace BRASATEC.ZaldeVia
{
    class BRASATECExcelCurrencyCellType : FarPoint.Win.Spread.CellType.CurrencyCellType, FarPoint.Win.Spread.CellType.IOOXmlSupport
    {

        public object ExcelGetValue
        {
            get { return null; }
        }

        public string ExcelNumberFormat
        {
            // Exported values always show at least two decimals; further digits appear only when
            // nonzero.
            get { return "###0.00##############"; }                        
        }

        public FarPoint.Win.TextOrientation ExcelTextOrientation
        {
            get { return FarPoint.Win.TextOrientation.TextHorizontal; }
        }

        public double ExcelTextRotationAngle
        {
            get { return 0; }
        }

        public bool IsEquals(object cellType)
        {
            // Any instance of this class or a subclass counts as equal; no property is compared.
            if (cellType is BRASATECExcelCurrencyCellType)
                return true;
            return false;
        }
    }
}
