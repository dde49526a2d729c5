/*
 * Walks a list of intermediate-language items and infers a type for each expression it finds,
 * checking names against the variable and function symbol tables. TypeCheck sends each
 * CILExpression root into ResolveIILExpressionTypes, which dispatches on the node's runtime class
 * name and recurses through the binary, unary and function-call resolvers. At each level the
 * caller passes in an ArrayList that is filled with the types the subexpression could have.
 * Resolution changes the tree as it goes: symbol nodes get a concrete ILType chosen by their
 * context, composite nodes get their result type, and symbol and function tokens are rewritten to
 * the name stored in the symbol table. The first failing CParseResult stops all further work and
 * is returned with the offending token's position.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    public class CTypeChecker
    {
        #region Public Members

        /// <summary>
        /// Returns the result of the last item checked: a failure from the first expression that
        /// fails, or else the result of the last CILExpression, or a fresh CParseResult when the
        /// list is empty or holds no expressions. Items whose class is not CILExpression are
        /// skipped and leave the previous result in place.
        /// </summary>
        public CParseResult TypeCheck(ArrayList oIL, CSymbolTables oSymbolTables)
        {
            CParseResult oParseResult = new CParseResult();

            for (int i = 0; i < oIL.Count; i++)
            {
                // A fresh list for each item, so candidate types from one expression never carry
                // over into the next.
                ArrayList oValidTypes = new ArrayList();

                if (oIL[i].GetType().Name == "CILExpression")
                {
                    CILExpression oILExpression = (CILExpression)oIL[i];
                    oParseResult = ResolveIILExpressionTypes(oILExpression.GetIILExpression(), oSymbolTables, oValidTypes);

                    if (oParseResult.Succeeded)
                    {
                        // A bare symbol at the root has no operator or call to narrow its type, so
                        // it may still carry several candidates, one per same-named symbol. String
                        // wins over number, and a symbol offering neither, for example a
                        // boolean-only one, is rejected.
                        if (oILExpression.GetIILExpression().GetType().Name == "CILSymbol")
                        {
                            if (DoesTypeExist(oValidTypes, EIlType.Enum.STRING_TYPE))
                            {
                                oILExpression.GetIILExpression().ILType = EIlType.Enum.STRING_TYPE;
                            }
                            else if (DoesTypeExist(oValidTypes, EIlType.Enum.NUMBER_TYPE))
                            {
                                oILExpression.GetIILExpression().ILType = EIlType.Enum.NUMBER_TYPE;
                            }
                            else
                            {
                                oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_INVALID_EXPRESSION;
                                oParseResult.Line = oILExpression.GetIILExpression().Token.Line;
                                oParseResult.Column = oILExpression.GetIILExpression().Token.Column;
                                oParseResult.Length = oILExpression.GetIILExpression().Token.Value.Length;
                                oParseResult.Value = oILExpression.GetIILExpression().Token.Value;
                            }
                        }
                        else
                        {
                            // Literals and successfully resolved composite roots arrive with a
                            // single type. A count other than one means the type could not be
                            // pinned down; an unrecognised node class adds no type and so fails
                            // here.
                            if (oValidTypes.Count != 1)
                            {
                                oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNRESOLVED_EXPRESSION_TYPE;
                                oParseResult.Line = oILExpression.GetIILExpression().Token.Line;
                                oParseResult.Column = oILExpression.GetIILExpression().Token.Column;
                                oParseResult.Length = oILExpression.GetIILExpression().Token.Value.Length;
                                oParseResult.Value = oILExpression.GetIILExpression().Token.Value;
                            }
                        }
                    }
                }

                // Stop at the first failure so that its position is what the caller sees.
                if (oParseResult.Failed)
                {
                    break;
                }
            }

            return oParseResult;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Adds to oValidTypes every type the expression could have and returns the resolution
        /// result. Literals contribute their own ILType, and symbols contribute the type of each
        /// same-named entry in the variable table. Composite nodes delegate to their resolver and
        /// then store the single resolved type on the node. Unrecognised node classes succeed with
        /// no types added.
        /// </summary>
        private CParseResult ResolveIILExpressionTypes(IILExpression oIILExpression, CSymbolTables oSymbolTables, ArrayList oValidTypes)
        {
            CParseResult oParseResult = null;
            ISymbol[] oSymbols = null;
            String strName;
            String strDotName;
            String[] strNames;
            int[] iDotNotationValues;

            // Dispatch is by runtime class name, so a subclass of one of these node types falls
            // through to the default case.
            switch (oIILExpression.GetType().Name)
            {
                case "CILNumber":
                    oParseResult = new CParseResult();
                    oValidTypes.Add(oIILExpression.ILType);
                    break;

                case "CILString":
                    oParseResult = new CParseResult();
                    oValidTypes.Add(oIILExpression.ILType);
                    break;

                case "CILSymbol":
                    oParseResult = new CParseResult();
                    // A plain lookup is tried first. Only when it finds nothing and the name
                    // contains dots is the name treated as a loop variable followed by
                    // dot-notation indices.
                    oSymbols = oSymbolTables.VariableSymbolTable.GetSymbolsFor(oIILExpression.Token.Value);
                    strDotName = "";

                    if (oSymbols == null && oIILExpression.Token.Value.Contains("."))
                    {
                        Boolean bContinue = false;
                        // Example: "i.2.3" splits into "i" and the indices 2 and 3, giving strName
                        // "i", iDotNotationValues {2, 3} and strDotName ".2.3".
                        strNames = oIILExpression.Token.Value.Split('.');
                        iDotNotationValues = new int[strNames.Length - 1];
                        strName = strNames[0];
                        if (strNames.GetLength(0) > 1)
                        {
                            bContinue = true;
                            for (int i = 1; i < strNames.Length; i++)
                            {
                                // Each index must be a positive integer without leading zeros, so
                                // "i.0", "i.02" or "i.x" stop the parse and report the name as
                                // simply undefined.
                                if (!Regex.IsMatch(strNames[i], @"^[1-9][0-9]*$", RegexOptions.Compiled | RegexOptions.Singleline))
                                {
                                    bContinue = false;
                                    break;
                                }
                                else
                                {
                                    strDotName = strDotName + "." + strNames[i];
                                    iDotNotationValues[i-1] = Int32.Parse(strNames[i]);
                                }
                            }
                        }

                        if (bContinue)
                        {
                            oSymbols = oSymbolTables.VariableSymbolTable.GetSymbolsFor(strName);
                            // Dotted access is valid only when the base name's first symbol is a
                            // loop variable; any other symbol, or none, gives the
                            // not-contained-in-loop error.
                            if ((oSymbols != null) && oSymbols[0].GetType() == typeof(CLoopVariableDefinition))
                            {
                                CLoopVariableDefinition oLoopVarDef = oSymbols[0] as CLoopVariableDefinition;
                                // The number of indices must equal the loop variable's
                                // MaxDotNotation depth, except that a LIST-typed loop variable
                                // also accepts fewer indices. For i.2.3 a depth of 2 passes this
                                // test, while a depth of 3 passes only for a LIST.
                                if ((oLoopVarDef.MaxDotNotation.Count == iDotNotationValues.Length) || (oLoopVarDef.MaxDotNotation.Count >= iDotNotationValues.Length && oLoopVarDef.ILType == EIlType.Enum.LIST))
                                {
                                    for (int i = 0; i < iDotNotationValues.Length; i++)
                                    {
                                        // Each index is compared with its per-level maximum, so
                                        // with MaxDotNotation {4, 2} the name i.2.3 is rejected
                                        // because 3 exceeds 2.
                                        if (iDotNotationValues[i] > oLoopVarDef.MaxDotNotation[i])
                                        {
                                            oSymbols = null;
                                            oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNDEFINED_SYMBOL_DOT_NOTATION_VALUE_EXCEEDS_PERMITTED;
                                        }
                                    }
                                }
                                else
                                {
                                    oSymbols = null;
                                    oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNDEFINED_SYMBOL_DOT_NOTATION_DIFFERENT_NUMBER;
                                }
                            }
                            else
                            {
                                oSymbols = null;
                                oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNDEFINED_SYMBOL_DOT_NOTATION_NOT_CONTAINED_IN_LOOP;
                            }
                        }
                        else
                        {
                            oSymbols = null;
                            oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNDEFINED_SYMBOL;
                        }
                    }
                    else
                    {
                        if (oSymbols == null)
                        {
                            oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNDEFINED_SYMBOL;
                        }
                    }

                    if (oSymbols != null)
                    {
                        // The token is rewritten to the symbol table's spelling of the name with
                        // any dot suffix reattached, so later stages see the stored name.
                        oIILExpression.Token.Value = oSymbols[0].Name + strDotName;
                        foreach (ISymbol oSymbol in oSymbols)
                        {
                            oValidTypes.Add(oSymbol.ILType);
                        }
                    }

                    // Every error path above has cleared oSymbols, so the token still holds the
                    // source text that is reported here.
                    if (oParseResult.Error != CParseResult.ENUM_PARSE_ERROR.PE_NONE)
                    {
                        oParseResult.Line = oIILExpression.Token.Line;
                        oParseResult.Column = oIILExpression.Token.Column;
                        oParseResult.Length = oIILExpression.Token.Value.Length;
                        oParseResult.Value = oIILExpression.Token.Value;
                    }

                    break;

                case "CILFunctionCall":
                    oParseResult = ResolveILFunctionCallType((CILFunctionCall)(oIILExpression), oSymbolTables, oValidTypes);
                    if (oParseResult.Succeeded)
                    {
                        // On success the resolver has added exactly one type, which becomes the
                        // node's own type. On failure the node keeps its previous ILType.
                        oIILExpression.ILType = (EIlType.Enum)oValidTypes[0];
                    }
                    break;

                case "CILBinaryExpression":
                    oParseResult = ResolveILBinaryExpressionType((CILBinaryExpression)(oIILExpression), oSymbolTables, oValidTypes);
                    if (oParseResult.Succeeded)
                    {
                        oIILExpression.ILType = (EIlType.Enum)oValidTypes[0];
                    }
                    break;

                case "CILUnaryExpression":
                    oParseResult = ResolveILUnaryExpressionType((CILUnaryExpression)(oIILExpression), oSymbolTables, oValidTypes);
                    if (oParseResult.Succeeded)
                    {
                        oIILExpression.ILType = (EIlType.Enum)oValidTypes[0];
                    }
                    break;

                default:
                    oParseResult = new CParseResult();
                    break;
            }

            return oParseResult;
        }

        /// <summary>
        /// Resolves both operands, then looks for the first candidate operand type, in the
        /// operator's listed order, that both sides can take. The expression yields
        /// enumRightSideType, which is the operator's result type rather than the type of the right
        /// operand. Example: for a &lt; b, with a offering {STRING} and b offering {NUMBER,
        /// STRING}, NUMBER is tried first and fails on the left. STRING then matches both sides, so
        /// the symbols are fixed to STRING and the expression yields BOOLEAN.
        /// </summary>
        private CParseResult ResolveILBinaryExpressionType(CILBinaryExpression oILBinaryExpression, CSymbolTables oSymbolTables, ArrayList oValidTypes)
        {
            EIlType.Enum enumLeftSideType = EIlType.Enum.UNDEFINED;
            EIlType.Enum enumRightSideType = EIlType.Enum.UNDEFINED;

            ArrayList oLeftSideValidTypes = new ArrayList();
            // Errors in the left operand are returned before the right side is examined, so only
            // the leftmost error is reported.
            CParseResult oParseResult = ResolveIILExpressionTypes(oILBinaryExpression.LeftExpression, oSymbolTables, oLeftSideValidTypes);

            if (oParseResult.Failed)
            {
                return oParseResult;
            }

            ArrayList oRightSideValidTypes = new ArrayList();
            oParseResult = ResolveIILExpressionTypes(oILBinaryExpression.RightExpression, oSymbolTables, oRightSideValidTypes);

            if (oParseResult.Failed)
            {
                return oParseResult;
            }

            ArrayList oPossibleArgsTypes = new ArrayList();
            // Operators are matched in lower case, so MOD, And and OR are accepted as well.
            switch (oILBinaryExpression.Token.Value.ToLower())
            {
                case "^":
                case "*":
                case "/":
                case "mod":
                case "+":
                case "-":
                    oPossibleArgsTypes.Add(EIlType.Enum.NUMBER_TYPE);
                    enumRightSideType = EIlType.Enum.NUMBER_TYPE;
                    break;

                case "and":
                case "or":
                    oPossibleArgsTypes.Add(EIlType.Enum.BOOLEAN_TYPE);
                    enumRightSideType = EIlType.Enum.BOOLEAN_TYPE;
                    break;

                case "&":
                    oPossibleArgsTypes.Add(EIlType.Enum.STRING_TYPE);
                    enumRightSideType = EIlType.Enum.STRING_TYPE;
                    break;

                // Comparisons accept numbers or strings but yield a boolean; equality and
                // inequality also accept booleans.
                case "<":
                case ">":
                case "<=":
                case ">=":
                    oPossibleArgsTypes.Add(EIlType.Enum.NUMBER_TYPE);
                    oPossibleArgsTypes.Add(EIlType.Enum.STRING_TYPE);
                    enumRightSideType = EIlType.Enum.BOOLEAN_TYPE;
                    break;

                case "=":
                case "<>":
                    oPossibleArgsTypes.Add(EIlType.Enum.NUMBER_TYPE);
                    oPossibleArgsTypes.Add(EIlType.Enum.STRING_TYPE);
                    oPossibleArgsTypes.Add(EIlType.Enum.BOOLEAN_TYPE);
                    enumRightSideType = EIlType.Enum.BOOLEAN_TYPE;
                    break;
            }

            // The candidate order settles ties: when both operands could be either numbers or
            // strings, NUMBER is chosen.
            for (int i = 0; i < oPossibleArgsTypes.Count; i++)
            {
                enumLeftSideType = (EIlType.Enum)oPossibleArgsTypes[i];
                if (DoesTypeExist(oLeftSideValidTypes, enumLeftSideType))
                {
                    if (DoesTypeExist(oRightSideValidTypes, enumLeftSideType))
                    {
                        // Only symbol operands are retyped here; literals and composite operands
                        // already carry a fixed type.
                        if (oILBinaryExpression.LeftExpression.GetType().Name == "CILSymbol")
                        {
                            oILBinaryExpression.LeftExpression.ILType = enumLeftSideType;
                        }

                        if (oILBinaryExpression.RightExpression.GetType().Name == "CILSymbol")
                        {
                            oILBinaryExpression.RightExpression.ILType = enumLeftSideType;
                        }
                        break;
                    }
                }

                // Reset after each miss so that, if no candidate matches, enumLeftSideType ends as
                // UNDEFINED and triggers the error below.
                enumLeftSideType = EIlType.Enum.UNDEFINED;
            }

            if (enumLeftSideType != EIlType.Enum.UNDEFINED)
            {
                oValidTypes.Add(enumRightSideType);
            }
            else
            {
                // An operator with a single operand type gets a specific requires-number,
                // requires-string or requires-boolean error. An operator with several operand
                // types gets the same-type error, which reports its first two candidate types in
                // LeftSide and RightSide rather than the operands' actual types.
                if (oPossibleArgsTypes.Count == 1)
                {
                    switch ((EIlType.Enum)oPossibleArgsTypes[0])
                    {
                        case EIlType.Enum.NUMBER_TYPE:
                            oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_NUMERIC;
                            break;

                        case EIlType.Enum.STRING_TYPE:
                            oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_STRING;
                            break;

                        case EIlType.Enum.BOOLEAN_TYPE:
                            oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_BOOLEAN;
                            break;
                    }
                }
                else {
                    oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_BINARY_OPERATOR_REQUIRES_SAME_TYPE;
                    oParseResult.LeftSide = (EIlType.Enum)oPossibleArgsTypes[0];
                    oParseResult.RightSide = (EIlType.Enum)oPossibleArgsTypes[1];
                }
                oParseResult.Line = oILBinaryExpression.Token.Line;
                oParseResult.Column = oILBinaryExpression.Token.Column;
                oParseResult.Length = oILBinaryExpression.Token.Value.Length;
                oParseResult.Value = oILBinaryExpression.Token.Value;
            }

            return oParseResult;
        }

        /// <summary>
        /// Tries every function definition that shares the call's name, and exactly one must accept
        /// the arguments. A definition declines the call quietly, returning success with no type,
        /// on wrong arity or argument types. An error inside an argument aborts the whole call.
        /// </summary>
        private CParseResult ResolveILFunctionCallType(CILFunctionCall oILFunctionCall, CSymbolTables oSymbolTables, ArrayList oValidTypes)
        {
            CParseResult oParseResult = null;

            ISymbol[] oSymbols = oSymbolTables.FunctionSymbolTable.GetSymbolsFor(oILFunctionCall.Token.Value);

            if (oSymbols == null)
            {
                // Undefined function
                oParseResult = new CParseResult();
                oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNDEFINED_FUNCTION_CALL;
                oParseResult.Line = oILFunctionCall.Token.Line;
                oParseResult.Column = oILFunctionCall.Token.Column;
                oParseResult.Length = oILFunctionCall.Token.Value.Length;
                oParseResult.Value = oILFunctionCall.Token.Value;
            }
            else
            {
                bool bFoundMatchingSymbol = false;

                foreach (ISymbol oSymbol in oSymbols)
                {
                    // Defined function
                    EIlType.Enum enumResolvedType = EIlType.Enum.UNDEFINED;

                    // Arguments are resolved again for each candidate definition, so changes to
                    // argument nodes, such as token rewrites and node types, are repeated on every
                    // attempt.
                    oParseResult = ResolveILFunctionCallTypeFromFunctionDefinition(oILFunctionCall, (CFunctionDefinition)oSymbol, oSymbolTables, out enumResolvedType);

                    if (oParseResult.Failed)
                    {
                        return oParseResult;
                    }

                    if (enumResolvedType != EIlType.Enum.UNDEFINED)
                    {
                        // A second accepting definition makes the call ambiguous and ends the
                        // search at once.
                        if (bFoundMatchingSymbol)
                        {
                            oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_AMBIGUOUS_FUNCTION_DEFINITION;
                            oParseResult.Line = oILFunctionCall.Token.Line;
                            oParseResult.Column = oILFunctionCall.Token.Column;
                            oParseResult.Length = oILFunctionCall.Token.Value.Length;
                            oParseResult.Value = oILFunctionCall.Token.Value;
                            return oParseResult;
                        }

                        // The call token takes the definition's stored name. Symbol arguments are
                        // retyped to the matching definition's parameter types, which settles
                        // symbols that offered several types.
                        oILFunctionCall.Token.Value = oSymbol.Name;
                        oValidTypes.Add(enumResolvedType);

                        CFunctionDefinition oFunctionDef = (CFunctionDefinition)oSymbol;

                        for (int i = 0; i < oILFunctionCall.NumArgs; i++)
                        {
                            if (oILFunctionCall.GetArgument(i).GetType().Name == "CILSymbol")
                            {
                                oILFunctionCall.GetArgument(i).ILType = oFunctionDef.GetArgType(i);
                            }
                        }

                        bFoundMatchingSymbol = true;
                    }
                }

                // Reached when every definition declined, for example a two-argument call when
                // only one-argument definitions exist. The result object reused here is the last
                // candidate's successful one.
                if (!bFoundMatchingSymbol)
                {
                    // Defined function but args do not match
                    oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_INVALID_FUNCTION_ARGUMENTS;
                    oParseResult.Line = oILFunctionCall.Token.Line;
                    oParseResult.Column = oILFunctionCall.Token.Column;
                    oParseResult.Length = oILFunctionCall.Token.Value.Length;
                    oParseResult.Value = oILFunctionCall.Token.Value;
                }
            }

            return oParseResult;
        }

        /// <summary>
        /// Returns success with enumResolvedType UNDEFINED when the definition does not fit. It
        /// returns the definition's own type when the argument count matches and each argument's
        /// candidate types include the matching parameter type.
        /// </summary>
        private CParseResult ResolveILFunctionCallTypeFromFunctionDefinition(CILFunctionCall oILFunctionCall, CFunctionDefinition oFunctionDef, CSymbolTables oSymbolTables, out EIlType.Enum enumResolvedType)
        {
            CParseResult oParseResult = new CParseResult();

            enumResolvedType = EIlType.Enum.UNDEFINED;

            if (oFunctionDef.NumArgs == oILFunctionCall.NumArgs)
            {
                bool bTypesMatch = true;

                for (int i = 0; i < oFunctionDef.NumArgs; i++)
                {
                    ArrayList oValidTypes = new ArrayList();

                    // Arguments are checked left to right, and checking stops at the first
                    // mismatch, so later arguments are not resolved against this definition.
                    oParseResult = ResolveIILExpressionTypes(oILFunctionCall.GetArgument(i), oSymbolTables, oValidTypes);
                    if (oParseResult.Failed)
                    {
                        return oParseResult;
                    }

                    // An argument fits when any of its candidate types equals the parameter type;
                    // for example, a symbol offering {NUMBER, STRING} fits both a number and a
                    // string parameter.
                    if (!DoesTypeExist(oValidTypes, oFunctionDef.GetArgType(i)))
                    {
                        bTypesMatch = false;
                        break;
                    }
                }

                if (bTypesMatch)
                {
                    enumResolvedType = oFunctionDef.ILType;
                }
            }

            return oParseResult;
        }

        /// <summary>
        /// Resolves the operand, then accepts it only if it can take the operator's type. "-" needs
        /// and yields a number, and "not" in any letter case needs and yields a boolean. Any other
        /// operator token has no candidate type and fails with the invalid-type error.
        /// </summary>
        private CParseResult ResolveILUnaryExpressionType(CILUnaryExpression oILUnaryExpression, CSymbolTables oSymbolTables, ArrayList oValidTypes)
        {
            EIlType.Enum enumExpressionType = EIlType.Enum.UNDEFINED;
            EIlType.Enum enumUnaryType = EIlType.Enum.UNDEFINED;

            ArrayList oValidExpressionTypes = new ArrayList();
            CParseResult oParseResult = ResolveIILExpressionTypes(oILUnaryExpression.Expression, oSymbolTables, oValidExpressionTypes);

            if (oParseResult.Failed)
            {
                return oParseResult;
            }

            ArrayList oPossibleArgsTypes = new ArrayList();

            if (oILUnaryExpression.Token.Value == "-")
            {
                oPossibleArgsTypes.Add(EIlType.Enum.NUMBER_TYPE);
                enumUnaryType = EIlType.Enum.NUMBER_TYPE;
            }
            else if (String.Compare(oILUnaryExpression.Token.Value, "not", StringComparison.OrdinalIgnoreCase) == 0)
            {
                oPossibleArgsTypes.Add(EIlType.Enum.BOOLEAN_TYPE);
                enumUnaryType = EIlType.Enum.BOOLEAN_TYPE;
            }

            foreach (object oPossibleType in oPossibleArgsTypes)
            {
                enumExpressionType = (EIlType.Enum)oPossibleType;
                if (DoesTypeExist(oValidExpressionTypes, enumExpressionType))
                {
                    // A symbol operand is fixed to the type the operator needs.
                    if (oILUnaryExpression.Expression.GetType().Name == "CILSymbol")
                    {
                        oILUnaryExpression.Expression.ILType = enumExpressionType;
                    }
                    break;
                }

                enumExpressionType = EIlType.Enum.UNDEFINED;
            }

            if (enumExpressionType != EIlType.Enum.UNDEFINED)
            {
                oValidTypes.Add(enumUnaryType);
            }
            else
            {
                if (oPossibleArgsTypes.Count == 1)
                {
                    if ((EIlType.Enum)oPossibleArgsTypes[0] == EIlType.Enum.NUMBER_TYPE)
                    {
                        oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNARY_OPERATOR_REQUIRES_NUMERIC;
                    }
                    else if ((EIlType.Enum)oPossibleArgsTypes[0] == EIlType.Enum.BOOLEAN_TYPE)
                    {
                        oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNARY_OPERATOR_REQUIRES_BOOLEAN;
                    }
                }
                else
                {
                    oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNARY_OPERATOR_INVALID_TYPE;
                }

                oParseResult.Line = oILUnaryExpression.Token.Line;
                oParseResult.Column = oILUnaryExpression.Token.Column;
                oParseResult.Length = oILUnaryExpression.Token.Value.Length;
                oParseResult.Value = oILUnaryExpression.Token.Value;
            }

            return oParseResult;
        }

        /// <summary>
        /// Entries are unboxed as EIlType.Enum, so the lists must contain only values of that enum;
        /// an empty list never matches.
        /// </summary>
        private bool DoesTypeExist(ArrayList oTypes, EIlType.Enum enumType)
        {
            return oTypes.Cast<Object>().Any(t => (EIlType.Enum)t == enumType);

        }

        #endregion
    }
}
