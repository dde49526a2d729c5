using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Operator precedence of the expression builder, lowest first: CILExpressionBuilder pops stacked operators whose precedence compares greater.
    /// </summary>
    public static class EExpressionBuilderPrecedence
    {
        public enum Enum
        {
            LOWEST_PRECEDENCE,
            OR,
            XOR,
            AND,
            EQUAL,
            LESS_THAN,
            ADD,
            MULTIPLY,
            NEGATIVE,
            POWER,
            FUNCTION_CALL
        };
    }
}
