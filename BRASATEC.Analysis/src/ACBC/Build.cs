/*
 * Turns the attribute description from IAttributeInfo into an ordered list of parameter labels for
 * a conjoint model. The list holds main-effect labels attribute by attribute, then one label per
 * level pair of each interaction, then an optional trailing "NONE" label when includescreener is
 * set. Both methods walk attributes and interactions the same way and differ mainly in how many
 * levels of a part-worth attribute get a label. Neither keeps state, so they can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.ACBC
{
	public static class Build
	{
		/// <summary>
		/// Dummy coding drops the last level, so a 4-level attribute gives labels for levels 0 to
		/// 2. Ordinal and Linear give one label named after the attribute. Custom gives numbered
		/// labels, such as Size_1, Size_2 and Size_3 for a 4-level attribute named Size. Effects
		/// coding throws.
		/// </summary>
		public static IEnumerable<string> GetParameterLabels(IAttributeInfo attinfo, IEnumerable<OmittedLevelOption> omissions, bool includescreener)
		{
			List<string> result = new List<string>();
			for (int i = 0; i < attinfo.AttributeCount; i++)
			{
				switch (attinfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;
					case AttributeCodingMethod.Dummy:
						// An attribute with one level adds no label here, because the loop bound
						// is zero.
						for (int a = 0; a < attinfo.GetAttributeLevelCount(i) - 1; a++)
							result.Add(attinfo.GetAttributeLevelLabel(i,a));
						break;
					case AttributeCodingMethod.Ordinal:
					case AttributeCodingMethod.Linear:
						result.Add(attinfo.GetAttributeLabel(i));
						break;
					case AttributeCodingMethod.Custom:
						for (int a = 0; a < attinfo.GetAttributeLevelCount(i) - 1; a++)
							result.Add(string.Format("{0}_{1}",attinfo.GetAttributeLabel(i),a+1));
						break;
					case AttributeCodingMethod.Effects:
						throw new NotImplementedException();
					default:
						break;
				}
			} // for i <attributes> (level effects)
			// Interaction labels come after every main-effect label, in the order GetInteraction
			// reports the pairs.
			for (int i = 0; i < attinfo.InteractionCount; i++)
			{
				int a = 0, b = 0;
				// GetInteraction fills a and b with the two attribute indices of interaction i.
				// They start at 0 because C# requires ref arguments to be assigned first.
				attinfo.GetInteraction(i, ref a, ref b);
				List<string> levelsA = new List<string>();
				// Each side uses the same dummy and single-label rules as main effects, but Custom
				// coding throws here instead of getting numbered labels. A None side yields an
				// empty list, so that interaction adds no labels at all.
				switch (attinfo.GetAttributeCodingMethod(a))
				{
					case AttributeCodingMethod.None:
						break;
					case AttributeCodingMethod.Dummy:
						for (int j = 0; j < attinfo.GetAttributeLevelCount(a) - 1; j++)
							levelsA.Add(attinfo.GetAttributeLevelLabel(a, j));
						break;
					case AttributeCodingMethod.Ordinal:
					case AttributeCodingMethod.Linear:
						levelsA.Add(attinfo.GetAttributeLabel(a));
						break;
					case AttributeCodingMethod.Effects:
					case AttributeCodingMethod.Custom:
						throw new NotImplementedException();
				}
				List<string> levelsB = new List<string>();
				switch (attinfo.GetAttributeCodingMethod(b))
				{
					case AttributeCodingMethod.None:
						break;
					case AttributeCodingMethod.Dummy:
						for (int j = 0; j < attinfo.GetAttributeLevelCount(b) - 1; j++)
							levelsB.Add(attinfo.GetAttributeLevelLabel(b, j));
						break;
					case AttributeCodingMethod.Ordinal:
					case AttributeCodingMethod.Linear:
						levelsB.Add(attinfo.GetAttributeLabel(b));
						break;
					case AttributeCodingMethod.Effects:
					case AttributeCodingMethod.Custom:
						throw new NotImplementedException();
				}
				// Every A label is crossed with every B label, with A in the outer loop. For
				// example, a 3-level dummy attribute with labels A0 and A1 crossed with a linear
				// attribute P gives "A0 x P" and then "A1 x P".
				for (int j = 0; j < levelsA.Count; j++)
					for (int k = 0; k < levelsB.Count; k++)
						result.Add(string.Format("{0} x {1}", levelsA[j], levelsB[k]));
			} // for each attribute interactions
			// The screener label always goes last, after every interaction label.
			if (includescreener)
				result.Add("NONE");
			return result;
		}
		/// <summary>
		/// Same order and rules as GetParameterLabels, except dummy- and effects-coded (part-worth)
		/// attributes list every level rather than dropping the last one, and Custom coding throws here as well.
		/// </summary>
		public static IEnumerable<string> GetPartiallyExpandedParameterLabels(IAttributeInfo attinfo, IEnumerable<OmittedLevelOption> omissions, bool includescreener)
		{
			List<string> result = new List<string>();
			for (int i = 0; i < attinfo.AttributeCount; i++)
			{
				switch (attinfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;
					case AttributeCodingMethod.Dummy:
					case AttributeCodingMethod.Effects:
						// Every level gets a label here, so a 4-level attribute gives 4 labels
						// instead of 3.
						for (int a = 0; a < attinfo.GetAttributeLevelCount(i); a++)
							result.Add(attinfo.GetAttributeLevelLabel(i, a));
						break;
					case AttributeCodingMethod.Ordinal:
					case AttributeCodingMethod.Linear:
						result.Add(attinfo.GetAttributeLabel(i));
						break;
					case AttributeCodingMethod.Custom:
						throw new NotImplementedException();
				}
			} // for i <attributes> (level effects)
			for (int i = 0; i < attinfo.InteractionCount; i++)
			{
				int a = 0, b = 0;
				attinfo.GetInteraction(i, ref a, ref b);
				List<string> levelsA = new List<string>();
				switch (attinfo.GetAttributeCodingMethod(a))
				{
					case AttributeCodingMethod.None:
						break;
					case AttributeCodingMethod.Dummy:
						// Interaction sides also keep every dummy level, so two 3-level dummy
						// attributes produce 9 crossed labels instead of 4.
						for (int j = 0; j < attinfo.GetAttributeLevelCount(a); j++)
							levelsA.Add(attinfo.GetAttributeLevelLabel(a, j));
						break;
					case AttributeCodingMethod.Ordinal:
					case AttributeCodingMethod.Linear:
						levelsA.Add(attinfo.GetAttributeLabel(a));
						break;
					// Effects coding is accepted for main effects above but still throws when it
					// appears in an interaction.
					case AttributeCodingMethod.Effects:
					case AttributeCodingMethod.Custom:
						throw new NotImplementedException();
				}
				List<string> levelsB = new List<string>();
				switch (attinfo.GetAttributeCodingMethod(b))
				{
					case AttributeCodingMethod.None:
						break;
					case AttributeCodingMethod.Dummy:
						for (int j = 0; j < attinfo.GetAttributeLevelCount(b); j++)
							levelsB.Add(attinfo.GetAttributeLevelLabel(b, j));
						break;
					case AttributeCodingMethod.Ordinal:
					case AttributeCodingMethod.Linear:
						levelsB.Add(attinfo.GetAttributeLabel(b));
						break;
					case AttributeCodingMethod.Effects:
					case AttributeCodingMethod.Custom:
						throw new NotImplementedException();
				}
				for (int j = 0; j < levelsA.Count; j++)
					for (int k = 0; k < levelsB.Count; k++)
						result.Add(string.Format("{0} x {1}", levelsA[j], levelsB[k]));
			} // for each attribute interactions
			if (includescreener)
				result.Add("NONE");
			return result;
		}
	}
}
