/*
 * Builds the numeric covariate vector for one respondent record and converts it with the matrix's
 * CodeCovariates. RecodeIncludedCovariates runs first and fills a map, per covariate, from labeled
 * values to 1-based category numbers. GetDemographics applies that map to the record and then
 * reads the values in XmlCovariates order. RefreshCovariates rebuilds XmlCovariates from data
 * columns, and ClearRecodedCovariates empties the map so the recoding can be built again.
 */
using System.Text.RegularExpressions;
using BRASATEC.Data.HB;
using BRASATEC.ZaldeVia.Data;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Data;

namespace BRASATEC.ZaldeVia
{
	public class CHBCovariateHelper
	{
		public AlphaMatrixInfo Matrix { get; private set; }
		/// <summary>
		/// Keyed by covariate label; each inner map turns a labeled value into its 1-based position
		/// among that covariate's value labels.
		/// </summary>
		private readonly Dictionary<string, Dictionary<int, int>> m_oCovariateRecodeMap = new Dictionary<string, Dictionary<int, int>>();

		public CHBCovariateHelper(AlphaMatrixInfo matrix)
		{
			Matrix = matrix;
		}

		public void RecodeIncludedCovariates()
		{
			// Column metadata for the active respondents table; a covariate whose label has no
			// entry here is skipped and keeps raw values.
			var dataInfo = RespondentsDataTable.ActiveRespondentsDataTable.GetDataInfo(null, null);

			foreach (var covariate in Matrix.XmlCovariates)
			{
				CDataInfo info;
				if (covariate.Include && dataInfo.TryGetValue(covariate.Label, out info))
				{
					var dataType = info.DataType;
					if (dataType == EDataType.Enum.NUMERIC || dataType == EDataType.Enum.INTEGER)
					{
						// Only labeled numeric or integer columns whose owner is not a segment
						// variable get recoded; covariates with no value labels pass through
						// unchanged.
						if (info.Owner != null && info.Owner.Category != EDataCategory.Enum.SEGMENT_VARIABLE)
						{
							var valueLabels = info.Owner.GetValueLabels(info.Name);
							if (valueLabels != null && valueLabels.Count > 0)
							{
								AddRecodedCovariate(covariate.Label, valueLabels);
							}
						}
					}
				}
			}
		}

		private void AddRecodedCovariate(string name, IEnumerable<CExportSymbol.SValueLabel> oValueLabels)
		{
			var count = 1;
			// Positions follow label order starting at 1, e.g. labels with values 5, 7, 9 give
			// 5→1, 7→2, 9→3. Two labels with the same value make ToDictionary throw, and a second
			// call for the same name before ClearRecodedCovariates makes Add throw.
			var map = oValueLabels.ToDictionary(key => Convert.ToInt32(key.Value), value => count++);
			m_oCovariateRecodeMap.Add(name, map);
		}

		private void RecodeRespondentCovariates(RespondentRecord oRespRec)
		{
			foreach (var covariate in m_oCovariateRecodeMap)
			{
				// Every mapped covariate must be present and non-empty in the record, and its
				// value must be a mapped category. The raw value is then overwritten with its
				// recoded number, so the record holds codes afterward.
				if (!oRespRec.Schema.Columns.Contains(covariate.Key))
				{
					throw new Exception(string.Format("Respondent {0} is missing categorical covariate '{1}'.", oRespRec.GetString("sys_RespNum"), covariate.Key));
				}
				if (oRespRec.IsEmpty(covariate.Key))
				{
					throw new Exception(string.Format("Respondent {0} is missing a value for categorical covariate '{1}'.", oRespRec.GetString("sys_RespNum"), covariate.Key));
				}

				int recoded;
				if (!covariate.Value.TryGetValue(oRespRec.GetInt32(covariate.Key), out recoded))
				{
					throw new Exception(string.Format("Respondent {0} has an invalid category for categorical covariate '{1}'. No matching category for {2}.", oRespRec["sys_RespNum"], covariate.Key, oRespRec[covariate.Key]));
				}

				oRespRec.PutValue(covariate.Key, recoded);
			}
		}

		public void ClearRecodedCovariates()
		{
			m_oCovariateRecodeMap.Clear();
		}

		public double[] GetDemographics(RespondentRecord oRespRec)
		{
			// One slot per covariate in XmlCovariates order. A column the record lacks, or an
			// empty value for a covariate not included, leaves its slot at 0.
			var demo = new double[Matrix.XmlCovariates.Length];

			RecodeRespondentCovariates(oRespRec);

			for (int i = 0; i < demo.Length; i++)
			{
				if (oRespRec.Schema.Columns.Contains(Matrix.XmlCovariates[i].Label))
				{
					if (oRespRec.NotEmpty(Matrix.XmlCovariates[i].Label))
					{
						demo[i] = Convert.ToDouble(oRespRec[Matrix.XmlCovariates[i].Label]);
					}
					else if (Matrix.XmlCovariates[i].Include)
					{
						throw new Exception(string.Format("Respondent {0} has no data for covariate '{1}'.", oRespRec.GetString("sys_RespNum"), Matrix.XmlCovariates[i].Label));
					}
				}
			}

			try
			{
				return ((IAlphaMatrixInfo)Matrix).CodeCovariates(demo);
			}
			catch (Exception ex)
			{
				// The coder numbers covariates from 1, so "#3" names XmlCovariates[2]. These two
				// messages are rethrown with the covariate label and respondent number; any other
				// error is rethrown unchanged.
				var match = Regex.Match(ex.Message, @"Categorical covariate #(\d+) may only contain integers.");
				if (match.Success)
				{
					var namePos = int.Parse(match.Groups[1].Value);
					throw new Exception(string.Format("Respondent {1} has a category that is not an integer for categorical covariate '{0}'.  Categorical covariates may only contain integers.", Matrix.XmlCovariates[namePos - 1].Label, oRespRec["sys_RespNum"]));
				}

				match = Regex.Match(ex.Message, @"An invalid category for categorical covariate #(\d+) was encountered.");
				if (match.Success)
				{
					var namePos = int.Parse(match.Groups[1].Value);
					throw new Exception(string.Format("Respondent {1} has an invalid category for categorical covariate '{0}'.", Matrix.XmlCovariates[namePos - 1].Label, oRespRec["sys_RespNum"]));
				}

				throw;
			}
		}

		public void RefreshCovariates(IEnumerable<DataColumn> oDataColumns, IDictionary<string, CDataInfo> oDataInfo)
		{
			// Every numeric or integer column found gets Include false; it is categorical with one
			// level per value label, otherwise continuous with 0 levels.
			var covariates = new List<CovariateVariableInfo>();

			foreach (var column in oDataColumns)
			{
				CDataInfo info;
				if (oDataInfo.TryGetValue(column.ColumnName, out info))
				{
					var dataType = info.DataType;
					if (dataType == EDataType.Enum.NUMERIC || dataType == EDataType.Enum.INTEGER)
					{
						var valueLabels = info.Owner != null ? info.Owner.GetValueLabels(info.Name) : null;
						covariates.Add(valueLabels != null && valueLabels.Count > 0
						               	? new CovariateVariableInfo(false, info.Name, CovariateType.Categorical, valueLabels.Count)
						               	: new CovariateVariableInfo(false, info.Name, CovariateType.Continuous, 0));
					}
				}
			}

			// Replaces the whole array; the recode map is left as it was.
			Matrix.XmlCovariates = covariates.ToArray();
		}
	}
}
