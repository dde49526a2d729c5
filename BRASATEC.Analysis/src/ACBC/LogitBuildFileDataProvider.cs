using System;
using System.Collections.Generic;
using BRASATEC.Data.Conjoint;
using BRASATEC.Analysis.CBC;
using Attribute = BRASATEC.Data.Conjoint.Attribute;

namespace BRASATEC.Analysis.ACBC
{
    /// <summary>The LogitBuildFileDataProvider class represents an ACBC build hierarchical Bayesian
    /// logit data build.</summary>
    internal class LogitBuildFileDataProvider : ILogitDataProvider, ILogitSettings
    {
        /// <summary>The build file data provider we read the data from.</summary>
        private ACBCBuildFileReader filData;

        /// <summary>The build file attribute information.</summary>
        private IAttributeInfo table;

        /// <summary>The discrete choice analysis settings.</summary>
        private ILogitSettings settings;

        /// <summary>Initializes a new instance of the LogitBuildFileDataProvider class based on the
        /// given text file build.</summary>
        /// <param name="strBuildFile">The build filename to open.</param>
        /// <param name="settings">The settings.</param>
        public LogitBuildFileDataProvider(string strBuildFile, ILogitSettings settings)
        {
            filData = ACBCBuildFileReader.Open(strBuildFile);

            // Get the project data.
            Attribute[] attributes = null;
            // These start empty and unset, so the reader's ref arguments always hold a valid list
            // or value. intSAI starts at -1, which SummedAttribute uses to mean "no summed
            // attribute".
            var lstOmissions = new List<OmittedLevelOption>();
            var lstInteractions = new List<int[]>();
            Boolean blnScrIP = false;
            Int32 intSAI = -1;
            filData.ReadProjectData(ref attributes, ref lstOmissions, ref lstInteractions,
                ref blnScrIP, ref intSAI);

            // Set up an attribute information table.
            table = new AttributeTable();
            // Attributes are added before interactions. Interactions refer to attributes by index,
            // and the parameter loops below read both through these indices. If ReadProjectData
            // leaves attributes null, Array.ForEach throws here.
            Array.ForEach(attributes, (att) => { table.AddAttribute(att); });
            // Each interaction entry needs at least two elements, the two attribute indices. A
            // shorter array throws when it is read.
            lstInteractions.ForEach((x) => { table.AddInteraction(x[0], x[1]); });

            // Get properties.
            this.OmittedLevels = lstOmissions;
            // NumVariables below uses the local blnScrIP rather than this property for the
            // screener parameter. The two stay equal only because they are set from the same
            // value.
            this.IncludeScreenerParameter = blnScrIP;
            this.SummedAttribute = intSAI;

            // The kicker is figuring out the number of variables in the analysis. Trick is picking
            // apart the possible coding methods.
            this.NumVariables = 0;
            // Each attribute adds parameters by coding method. For example, a Linear or
            // Categorical attribute with 4 levels adds 3, and 4 if the extra build-your-own
            // parameter applies. A Quadratic, MultivariateLinear or SpringCoding attribute adds 1,
            // or 2 with the extra parameter. PriceFunction and unlisted methods add none.
            for (int i = 0; i < table.AttributeCount; i++)
            {
                int iLevels = table.GetAttributeLevelCount(i);
                switch (table.GetAttributeCodingMethod(i))
                {
                    case AttributeCodingMethod.Linear:
                        this.NumVariables += iLevels - 1;
                        if (RequiresExtraBYOParameter(table, lstOmissions, i))
                            this.NumVariables += 1;
                        break;
                    case AttributeCodingMethod.Quadratic:
                    case AttributeCodingMethod.MultivariateLinear:
                    case AttributeCodingMethod.SpringCoding:
                        this.NumVariables += 1;
                        if (RequiresExtraBYOParameter(table, lstOmissions, i))
                            this.NumVariables += 1;
                        break;
                    case AttributeCodingMethod.Categorical:
                        this.NumVariables += iLevels - 1;
                        if (RequiresExtraBYOParameter(table, lstOmissions, i))
                            this.NumVariables += 1;
                        break;
                    case AttributeCodingMethod.PriceFunction:
                        break;
                    default:
                        break;
                }
            }

            for (int i = 0; i < table.InteractionCount; i++)
            {
                int i1 = 0, i2 = 0;
                table.GetInteraction(i, ref i1, ref i2);

                int iPart1 = 0;
                int iPart2 = 0;

                // An interaction adds the product of the two attributes' parameter counts. For
                // example, a 4-level Linear attribute crossed with a SpringCoding attribute adds 3
                // * 1 = 3. If either side is PriceFunction or an unlisted method, its part stays
                // 0, so the interaction adds nothing.
                switch (table.GetAttributeCodingMethod(i1))
                {
                    case AttributeCodingMethod.Linear:
                        iPart1 = table.GetAttributeLevelCount(i1) - 1;
                        break;
                    case AttributeCodingMethod.Quadratic:
                    case AttributeCodingMethod.MultivariateLinear:
                    case AttributeCodingMethod.SpringCoding:
                        iPart1 = 1;
                        break;
                    case AttributeCodingMethod.Categorical:
                        // Categorical attributes in an interaction stop construction with this
                        // exception, so no provider is built for such a project.
                        throw new NotImplementedException();
                    case AttributeCodingMethod.PriceFunction:
                        break;
                    default:
                        break;
                }

                switch (table.GetAttributeCodingMethod(i2))
                {
                    case AttributeCodingMethod.Linear:
                        iPart2 = table.GetAttributeLevelCount(i2) - 1;
                        break;
                    case AttributeCodingMethod.Quadratic:
                    case AttributeCodingMethod.MultivariateLinear:
                    case AttributeCodingMethod.SpringCoding:
                        iPart2 = 1;
                        break;
                    case AttributeCodingMethod.Categorical:
                        throw new NotImplementedException();
                    case AttributeCodingMethod.PriceFunction:
                        break;
                    default:
                        break;
                }

                this.NumVariables += iPart1 * iPart2;
            }

            // The screener is a parameter by itself.
            if (blnScrIP) this.NumVariables += 1;

            // Settings are stored last, and every ILogitSettings getter except AttributeInfo reads
            // through them. A null settings argument is not caught here; it only fails later, when
            // one of those getters is read.
            this.settings = settings;
        }

        /// <summary>Returns whether or not the given attribute (by index) in the given set of
        /// omissions and set coding will have an extra parameter per ACBC/CBC/HB.</summary>
        /// <param name="attinfo">The attribute information class (i.e.: the "attinfo" table in SAW).</param>
        /// <param name="lstOmissions">The omissions list from the project file.</param>
        /// <param name="att">The index of the attribute in the attinfo/project file.</param>
        /// <returns>Whether or not this attribute will have an extra parameter per estimation.</returns>
        /// <remarks>In CBC/HB, the way that you fit a set of coded levels to omitted levels is to
        /// move the omitted levels to the bottom (so the total degrees of freedom in per-respondent
        /// estimation is the same). If you do single fits, you'll find that the utility of that set
        /// of omitted levels is 0, since the fitted coded estimates are always one degree of
        /// freedom smaller, not matter the method. This isn't fully a limitation of the model, but a
        /// way that it defines per-respondent estimates. So yes, all coded attributes have this
        /// quirk.
        /// 
        /// However, attributes in which the full-profile levels and the build-your-own levels are
        /// segregated (and in which levels have no overlap between the two groups in the case of
        /// categorical attributes) can get around this quirk. In the case of worst-omitted
        /// attributes (such as GWLPLUS type attributes), you can omit one build-your-own profile
        /// level. In the case of best-omitted (UISS type attributes), you can omit an extra level at
        /// the top of the list.
        /// 
        /// Technically, you can also (for validation) omit an extra full-profile level as well.
        /// However, this level's utility when looking at build-your-own attribute utilities will
        /// end up as 0, and is only useful as a validation measure.
        /// </remarks>
        private static bool RequiresExtraBYOParameter(IAttributeInfo attinfo, List<OmittedLevelOption> lstOmissions, int att)
        {
            // The extra parameter applies only to a non-price attribute with no rank order whose
            // omission option is WorstLevelsOmitted. lstOmissions is indexed by attribute
            // position, so it needs at least one entry per attribute in the table, or the indexer
            // throws.
            return attinfo.GetAttributeCodingMethod(att) != AttributeCodingMethod.PriceFunction &&
                attinfo.GetAttributeRankOrder(att) == AttributeRankOrder.NA && 
                lstOmissions[att] == OmittedLevelOption.WorstLevelsOmitted;
        }

        #region ILogitSettings Members

        /// <summary>Gets the amount of detail to output with regards to the logit analysis.</summary>
        public LogitReportDetail ReportDetail
        {
            get { return this.settings.ReportDetail; }
        }

        /// <summary>Gets the spacing step on the screen between variable constraints.</summary>
        public Double StepValue
        {
            get { return this.settings.StepValue; }
        }

        /// <summary>Gets the number of Newton-Raphson iterations before the fit should be stopped,
        /// if not convergence occurs.</summary>
        public Int32 MaxIterations
        {
            get { return this.settings.MaxIterations; }
        }

        /// <summary>Gets the convergence limit for logit utilities.</summary>
        public Double ConvergenceLimit
        {
            get { return this.settings.ConvergenceLimit; }
        }

        /// <summary>Gets the custom inequality constraints.</summary>
        public IEnumerable<Constraint> Constraints
        {
            get { return this.settings.Constraints; }
        }

        /// <summary>Gets the project attribute information.</summary>
        public IAttributeInfo AttributeInfo
        {
            get { return this.table; }
        }

        #endregion

        #region ILogitDataProvider Members

        /// <summary>Gets the omission flags for each attribute.</summary>
        public IEnumerable<OmittedLevelOption> OmittedLevels { get; private set; }

        /// <summary>Gets or sets the number of variables the model has, should be an amount which
        /// the logit engine can identify correctly.</summary>
        public Int32 NumVariables { get; private set; }

        /// <summary>Gets or sets a value indicating whether to include the screener parameter in
        /// calculations.</summary>
        public Boolean IncludeScreenerParameter { get; private set; }

        /// <summary>Gets or sets the sum attribute index, if one exists (-1 if it does not).</summary>
        public Int32 SummedAttribute { get; private set; }

        /// <summary>Gets the number of respondents with data in the provider. If this function throws
        /// an exception, you should assume the number of respondents is unknown.</summary>
        public Int32 NumRespondents
        {
            // Forwarded straight to the reader, so any exception the reader raises reaches the
            // caller. The summary tells callers to treat that as "unknown".
            get { return this.filData.NumRespondents; }
        }

        /// <summary>Gets the respondent with the given index when provided an index between 0 and the
        /// number of respondents.</summary>
        /// <param name="idx">A 0-based index to a respondent.</param>
        /// <returns>A 0-based index to a respondent.</returns>
        public BuildRespondent GetRespondent(int idx)
        {
            try
            {
                // The respondent is created here and filled in place by the reader.
                BuildRespondent br = new BuildRespondent(); ;
                filData.GetRespondent(idx, ref br);
                return br;
            }
            catch (Exception)
            {
                // Any failure, such as an index out of range or a read error, returns null instead
                // of throwing. Callers must check for null and cannot tell which error occurred.
                return null;
            }
        }

        #endregion
    }
}
