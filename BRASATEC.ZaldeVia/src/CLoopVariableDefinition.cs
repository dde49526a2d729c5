/*
 * A variable definition that also stores a list of integers as max dot notation, copied at
 * construction so later changes to the caller's list do not reach it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace BRASATEC.ZaldeVia
{
	class CLoopVariableDefinition : CVariableDefinition
	{
		public List<int> m_oMaxDotNotation;

		public List<int> MaxDotNotation { get { return m_oMaxDotNotation; } }

		public CLoopVariableDefinition(string strName, EIlType.Enum enumILType, List<int> aiMaxDotNotation)
			: base(strName, enumILType)
		{
			m_oMaxDotNotation = new List<int>(aiMaxDotNotation);
		}
	}
}
