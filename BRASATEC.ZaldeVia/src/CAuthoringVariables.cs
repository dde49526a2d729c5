/*
 * Keeps a table of authoring variable names and their quick-info types, refilled on a background
 * task. The constructor builds the table and starts an empty task so the state checks have a task
 * from the start. RefreshVariables cancels the running load and starts LoadVariables with a new
 * token source. LoadVariables holds the table's lock while it clears and refills it.
 */
using System;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace BRASATEC.ZaldeVia
{
    public class CAuthoringVariables
    {
        Task m_oVarLoaded;
        CancellationTokenSource m_oVarLoadCancel;

        public CAuthoringVariables()
        {
            // Unique and primary key on the name make Rows.Find usable for merging duplicate
            // symbols.
            var oCol1 = new DataColumn
            {
                ColumnName = "varname",
                DataType = typeof (string),
                Unique = true,
            };
            var oCol2 = new DataColumn("vartype", typeof (EIlQuickInfoType.Enum));

            VariableInfo = new DataTable
            {
                Locale = CultureInfo.InvariantCulture,
            };
            VariableInfo.Columns.AddRange(new[] {oCol1, oCol2});
            VariableInfo.PrimaryKey = new[] {oCol1};
            VariableInfo.AcceptChanges();

            m_oVarLoadCancel = new CancellationTokenSource();
            m_oVarLoaded = Task.Factory.StartNew(() => { });
        }

        public DataTable VariableInfo { get; private set; }

        public bool IsCompleted
        {
            // A canceled load also counts as completed, since cancellation is not a fault.
            get { return m_oVarLoaded.IsCompleted && !m_oVarLoaded.IsFaulted; }
        }

        public bool IsCanceled { get; private set; }

        public void RefreshVariables()
        {
            if (!m_oVarLoaded.IsCompleted || !m_oVarLoaded.IsFaulted || !m_oVarLoaded.IsCanceled)
            {
                m_oVarLoadCancel.Cancel();
            }
            // The new source gives the next load its own token, since the old one may already be
            // canceled.
            m_oVarLoadCancel = new CancellationTokenSource();
            m_oVarLoaded = Task.Factory.StartNew(LoadVariables, m_oVarLoadCancel.Token);
        }

        private void LoadVariables()
        {
            try
            {
                lock (VariableInfo)
                {
                    VariableInfo.Rows.Clear();

                    // Cancellation is checked once per symbol, so a canceled load leaves the table
                    // cleared or only partly filled.
                    foreach (var oSymbol in ScriptMethods.GetAuthoringVariableSymbolTable())
                    {
                        m_oVarLoadCancel.Token.ThrowIfCancellationRequested();

                        var oRow = VariableInfo.Rows.Find(oSymbol.Name);

                        if (oRow == null)
                        {
                            VariableInfo.LoadDataRow(new object[] {oSymbol.Name, EIlQuickInfoType.IlTypeToQuickInfo(oSymbol.ILType)}, true);
                        }
                        else
                        {
                            // A repeated name ORs its flags into the existing row, so two symbols
                            // mapping to A and B leave A|B.
                            oRow.SetField(1, oRow.Field<EIlQuickInfoType.Enum>(1) | EIlQuickInfoType.IlTypeToQuickInfo(oSymbol.ILType));
                        }
                    }
    
                    VariableInfo.AcceptChanges();
                }
            }
            catch (OperationCanceledException)
            {
                // Only cancellation is absorbed here; any other exception still faults the task
                // and turns IsCompleted false.
                IsCanceled = true;
            }
            catch
            {
                throw;
                
            }
        }
    }
}
