/*
 * A Spread number cell type that, when the sheet is exported to Excel, is written with the "0"
 * number format, which shows whole numbers, with horizontal text and no rotation.
 */
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;

namespace BRASATEC.ZaldeVia
{
    class BRASATECExcelNumberCellType : NumberCellType, IOOXmlSupport
    {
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
                return "0";
            }
        }

        public FarPoint.Win.TextOrientation ExcelTextOrientation
        {
            get
            {
                return FarPoint.Win.TextOrientation.TextHorizontal;
            }
        }

        public double ExcelTextRotationAngle
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Any instance of this class or a subclass counts as equal, whatever settings it carries
        /// from NumberCellType.
        /// </summary>
        public bool IsEquals(object cellType)
        {
            return cellType is BRASATECExcelNumberCellType;
        }
    }
}
