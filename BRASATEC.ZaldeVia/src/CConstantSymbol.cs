/*
 * Holds one named constant as a name, an IL type and a string value. Initialize sets all three
 * together; until it runs, the name and the value are empty strings.
 */
namespace BRASATEC.ZaldeVia {

	public class CConstantSymbol {

		public EIlType.Enum ILType {
			get {
				return m_enumILType;
			}
		}

		public string Name {
			get {
				return m_strName;
			}
		}

		public string Value {
			get {
				return m_strValue;
			}
		}

		public void Initialize(string strName, EIlType.Enum enumILType, string strValue) {
			m_strName = strName;
			m_enumILType = enumILType;
			m_strValue = strValue;
		}
		private EIlType.Enum m_enumILType;
		private string m_strName = "";
		private string m_strValue = "";
	}

}
