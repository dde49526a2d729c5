using System;
using System.ComponentModel;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Where a respondent record comes from, as the sys_DataSource field codes it (1 to 6). ToDescription gives
    /// the label the field's categories show.
    /// </summary>
    public static class EDataSource
    {
        public enum Enum
        {
            [Description("Undefined")]
            UNDEFINED = 0,
            [Description("Web")]
            WEB = 1,
            [Description("CAPI")]
            CAPI = 2,
            [Description("Paper-and-Pencil")]
            PAPER_AND_PENCIL = 3,
            [Description("Local Test")]
            LOCAL_TEST = 4,
            [Description("Admin Module Test Mode")]
            ADMIN_MODULE_TEST_MODE = 5,
            [Description("Data Generator")]
            DATA_GENERATOR = 6
        };
    }
}
