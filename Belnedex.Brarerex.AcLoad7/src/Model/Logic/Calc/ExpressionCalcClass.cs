/*
 * Evaluates arithmetic formulas given as text and returns both a decimal result and a reformatted
 * copy of the formula; it supports + - * / ^, parentheses, signed decimal literals and named
 * variables. Assigning Expression first normalizes the text: it strips spaces and tabs, converts
 * full-width characters to half-width and lowercases everything. It then runs Calc, which writes
 * the result, the formatted text and the error code into instance fields that Value,
 * ExpressionFormated and CalcError read back. Because assignment triggers the calculation,
 * variables must be registered with AddVariable before Expression is set. The static GetResult
 * wraps this for formulas using the two temperature variables and memoizes successful results in a
 * shared dictionary that ClearValues discards.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;
using Microsoft.VisualBasic;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc
{
    /// <summary>
    /// 計算式計算クラス
    /// </summary>
    public class ExpressionCalcClass
    {
        #region "属性"

        /// <summary>
        /// 計算式
        /// </summary>
        private string expression;
        /// <summary>
        /// 整形した計算式
        /// </summary>
        private string expressionFormated;
        /// <summary>
        /// 結果
        /// </summary>
        private decimal? value;
        /// <summary>
        /// エラー列挙型
        /// </summary>
        private ExpressionCalcError calcError;

        /// <summary>
        ///  変数
        /// </summary>
        private Dictionary<string, decimal?> variables;

        /// <summary>
        /// Cache shared by every GetResult call, keyed by formula text plus the outer and inner
        /// temperatures. Tuple compares its items by value, so equal inputs find the same entry,
        /// and only successful results are stored.
        /// </summary>
        public static Dictionary<Tuple<string,decimal?,decimal?>, decimal?> values;

        /// <summary>
        /// Discards every cached result by setting the dictionary to null. GetResult builds a fresh
        /// one on its next call, so each formula is evaluated again the next time it is requested.
        /// </summary>
        public static void ClearValues()
        {
            if (values != null)
            {
                values.Clear();
                values = null;
            }
        }

        /// <summary>
        /// The value comes back through result and stays null unless the code is Success. A cache
        /// hit returns at once. Otherwise a new instance binds the temperatures, and its variables
        /// are registered before Expression is assigned, because assigning runs the calculation.
        /// Only a success is cached, so a failing formula is evaluated again on every call.
        /// </summary>
        public static ExpressionCalcError GetResult(string expression,decimal? outerTemp,decimal? innerTemp,out decimal? result)
        {
            result = null;

            Tuple<string, decimal?, decimal?> key =new Tuple<string, decimal?, decimal?>(expression,outerTemp,innerTemp);
            // A dictionary that has just been created is empty, so the lookup is skipped on that
            // path.
            if (values == null)
            {
                values =new Dictionary<Tuple<string, decimal?, decimal?>, decimal?>();
            }
            else
            {
                if (values.ContainsKey(key))
                {
                    result = values[key];
                    return ExpressionCalcError.Success;
                }                
            }
            ExpressionCalcClass calc =new ExpressionCalcClass();
            calc.ClearVariable();
            // AddVariable lowercases the names, which matches the lowercased formula text that the
            // Expression setter passes to Calc.
            calc.AddVariable(Common.Constant.OuterTempVariable, outerTemp);
            calc.AddVariable(Common.Constant.InnerTempVariable, innerTemp);

            calc.Expression = expression;
            if(calc.CalcError == ExpressionCalcError.Success)
            {
                values[key] = calc.value;
                result = values[key];
            }
            return calc.CalcError;
        }

        /// <summary>
        /// 格納or表示する際の助成
        /// </summary>
        public string Expression
        {
            get { return expression;}
            // The getter returns the raw text, while the normalized copy in value is what gets
            // evaluated.
            set
            {
                expression = value;
                if (String.IsNullOrEmpty(value) == false)
                {
                    //全角・半角スペース、タブを除去
                    value = value.Replace(" ", "");
                    value = value.Replace("　", "");
                    value = value.Replace("\t", "");
                    //全角を半角にする
                    try
                    {
                        // If the width conversion fails, the error is logged and evaluation
                        // continues with the unconverted text.
                        value = (Strings.StrConv(value, VbStrConv.Narrow, 0));
                    }
                    catch (Exception ex)
                    {
                        ExceptionUtility.DebugException(ex);
                    }
                    //英文字を小文字にする
                    value = value.ToLower();

                    // Lowercasing makes variable names case-insensitive, since AddVariable stores
                    // its keys lowercased too. Calc writes the formatted text and the value
                    // straight into the fields.
                    calcError = Calc(value, ref expressionFormated, ref this.value);                    
                }
                else
                {
                    // Null or empty input is treated as a valid formula whose value is 0.
                    expressionFormated = "";
                    this.value = 0M;
                    calcError = ExpressionCalcError.Success;
                }
            }
        }


        /// <summary>
        /// 整形した計算式
        /// </summary>
        public string ExpressionFormated
        {
            get { return expressionFormated; }
        }


        /// <summary>
        /// 値
        /// </summary>
        public decimal? Value
        {
            get { return value; }
        }


        /// <summary>
        /// エラー値
        /// </summary>
        public ExpressionCalcError CalcError
        {
            get { return calcError; }
            set { calcError = value; }
        }
        #endregion

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public ExpressionCalcClass()
        {
            expression = "";
            expressionFormated = "";
            value = null;
            calcError = ExpressionCalcError.Success;

            variables = new Dictionary<string, decimal?>();
        }


        /// <summary>
        /// 再帰的計算処理
        /// </summary>
        /// <param name="expression">計算式</param>
        /// <param name="newExpression">整形した計算式</param>
        /// <param name="refValue">値</param>
        /// <returns></returns>
        public ExpressionCalcError Calc(string expression, ref String newExpression, ref decimal? refValue)
        {
            // Calc finds the first rule below that matches, splits the text with it and recurses
            // on the parts. An evaluated parenthesized group is written back as its value between
            // OPEN_MARK and CLOSE_MARK, so the outer pass treats it as one literal and can later
            // find where to restore the group's formatted text. UNDEFINED_MARK is used as a
            // pattern that a formula shaped like a variable cannot contain, so an unregistered
            // name matches nothing.
            const char OPEN_MARK = '\u0003';
            const char CLOSE_MARK = '\u0004';
            const char UNDEFINED_MARK = '\u0005';

            // Multiplier applied to a literal or variable term when it carries an odd number of
            // minus signs.
            int id = -1;//符号

            // Stays 構文エラー when no rule matches the text.
            ExpressionCalcError calcError = ExpressionCalcError.構文エラー;

            string pattern = string.Empty;
            
            Match match = null;
            String group1 = string.Empty;
            String group2 = string.Empty;
            String group3 = string.Empty;
            String value1 = string.Empty;
            String value3 = string.Empty;

            decimal? decValue1 = null;
            decimal? decValue2 = null;

            try
            {
                newExpression = expression;
                refValue = 0M;

                // The split rules below never produce an empty part, so this case is reached only
                // when Calc is called directly with empty text.
                if (expression.Length == 0)
                {
                    return ExpressionCalcError.Success;//空欄の場合はエラー無しで終了
                }


                // Rules are tried in a fixed order: parentheses, then + and -, then * and /, then
                // ^, then literals and variables. Only the first matching rule is applied.
                // Splitting on the lowest-precedence operator first is what makes * / and ^ bind
                // tighter.
                for (int no = 1; no <= 7; no++)
                {
                    switch (no)
                    {
                        case 1:
                            // The greedy (.*) settles on the last '(' whose contents contain no
                            // parentheses, which is an innermost group. For "2*(3+4)", group1 is
                            // "2*", group2 is "3+4" and group3 is empty.
                            pattern = @"(.*)\(([^()]+)\)(.*)";
                            break;

                        case 2:
                            // The greedy (.*) splits at the last + or - that follows a digit,
                            // letter, dot or CLOSE_MARK. This makes the operators left-associative
                            // ("8-3-2" becomes (8-3)-2 = 3). It also leaves unary signs, such as a
                            // leading "-" or the one in "2*-3", to be handled as part of a term.
                            pattern = @"(.*[" + CLOSE_MARK + @"0-9a-z\.]+)([+-])(.+)"; // 数値　符号　残りが合致した場合
                            break;

                        case 3:
                            // Splits at the last * or /, so "8/4/2" evaluates as (8/4)/2 = 1.
                            pattern = @"(.+)([*/])(.+)";
                            break;

                        case 4:
                            // Also splits at the last ^, so powers associate to the left: "2^3^2"
                            // gives (2^3)^2 = 64. Because rule 2 needs a character before the
                            // sign, "-2^2" reaches this rule and evaluates as (-2)^2 = 4.
                            pattern = @"(.+)(\^)(.+)";
                            break;

                        case 5:
                            // A literal with at least one digit before an optional point, allowing
                            // any run of leading signs and OPEN_MARK and a trailing CLOSE_MARK.
                            // Examples are "12", "12.", "--1.5" and a marked value from rule 1.
                            pattern = @"^[" + OPEN_MARK + @"+-]*[0-9]+\.?[0-9]*" + CLOSE_MARK + @"?$";
                            break;

                        case 6:
                            // 小数点が入る数値
                            pattern = @"^[" + OPEN_MARK + @"+-]*[0-9]*\.?[0-9]+" + CLOSE_MARK + @"?$";
                            break;

                        case 7:
                            // A single variable name with optional leading signs. If the name is
                            // not registered, the pattern becomes UNDEFINED_MARK so the check
                            // below fails and the result is a syntax error.
                            pattern = @"^[" + OPEN_MARK + @"+-]*[a-z][0-9a-z]*" + CLOSE_MARK + @"?$";
                            if (Regex.IsMatch(expression, pattern))
                            {
                                pattern = @"([a-z][0-9a-z]*)"; // 英字から始まり後ろの文字はnull or 英数字　という意味
                                if (Regex.IsMatch(expression, pattern))
                                {
                                    match = Regex.Match(expression, pattern);
                                    if (!variables.ContainsKey(match.Groups[1].Value))
                                    {
                                        pattern = UNDEFINED_MARK.ToString();
                                    }
                                }
                            }
                            break;
                    }


                    if (Regex.IsMatch(expression, pattern))
                    {
                        switch (no)
                        {
                            case 1:
                                {
                                    match = Regex.Match(expression, pattern);
                                    group1 = match.Groups[1].Value;
                                    group2 = match.Groups[2].Value;
                                    group3 = match.Groups[3].Value;

                                    // The group is evaluated on its own first, and value1 receives
                                    // its formatted text.
                                    if (Calc(group2, ref value1, ref decValue1) != ExpressionCalcError.Success)
                                    {
                                        break;
                                    }
                                    // The surrounding formula is then evaluated with the marked
                                    // value in place of the group, and decValue1 is overwritten
                                    // with the final result. For example, "2*" followed by a
                                    // marked 7 gives 14.
                                    if (Calc(group1 + OPEN_MARK + decValue1 + CLOSE_MARK + group3, ref value3, ref decValue1) != ExpressionCalcError.Success)
                                    {
                                        break;
                                    }

                                    // Counts the '(' and OPEN_MARK characters before the group.
                                    // The loop skips that many of them in value3 so that i lands
                                    // on this group's own OPEN_MARK. For "2*(3+4)" the count is 0
                                    // and value3 is "2 * " followed by the marked 7, so i is 4.
                                    int OpenPosition = group1.Length - group1.Replace("(", "").Replace(OPEN_MARK.ToString(), "").Length;
                                    int i = 0;
                                    for (i = 0; i <= value3.Length - 1; i++)
                                    {
                                        if (("(" + OPEN_MARK).IndexOf(value3.Substring(i, 1)) != -1)
                                        {
                                            if (OpenPosition == 0)
                                            {
                                                break;
                                            }
                                            OpenPosition--;
                                        }
                                    }
                                    // j is the CLOSE_MARK that ends the marked value. The marked
                                    // value is replaced by the group's formatted text in
                                    // parentheses, which gives "2 * (3 + 4)".
                                    int j = value3.IndexOf(CLOSE_MARK, i + 1);
                                    newExpression = value3.Substring(0, i) + "(" + value1 + ")" + value3.Substring(j + 1);
                                    refValue = decValue1;
                                    calcError = ExpressionCalcError.Success;
                                    break;
                                }


                            case 2:
                            case 3:
                            case 4:
                                {
                                    match = Regex.Match(expression, pattern);
                                    group1 = match.Groups[1].Value;
                                    group2 = match.Groups[2].Value;
                                    group3 = match.Groups[3].Value;

                                    // Both operands must evaluate successfully. Their formatted
                                    // texts are then joined with a space on each side of the
                                    // operator.
                                    if ((Calc(group1, ref value1, ref decValue1) != ExpressionCalcError.Success) ||
                                        (Calc(group3, ref value3, ref decValue2) != ExpressionCalcError.Success))
                                    {
                                        break;
                                    }

                                    newExpression = value1 + " " + group2 + " " + value3;

                                    // An operand whose value is null counts as 0.
                                    decValue1 = decValue1 ?? 0M;
                                    decValue2 = decValue2 ?? 0M;

                                    switch (group2)
                                    {
                                        case "+":
                                            refValue = decValue1.Value + decValue2.Value;
                                            break;
                                        case "-":
                                            refValue = decValue1.Value - decValue2.Value;
                                            break;
                                        case "*":
                                            refValue = decValue1.Value * decValue2.Value;
                                            break;
                                        case "/":
                                            // A zero divisor throws DivideByZeroException, which
                                            // the catch below reports as ゼロで除算.
                                            refValue = decValue1.Value / decValue2.Value;
                                            break;
                                        case "^":
                                            // The power is computed in double. A NaN, infinite or
                                            // out-of-range result throws OverflowException on the
                                            // cast to decimal, which is reported as オーバーフロー.
                                            refValue = (decimal)Math.Pow((double)decValue1.Value, (double)decValue2.Value);
                                            break;
                                    }

                                    calcError = ExpressionCalcError.Success;
                                    break;
                                }


                            default:
                                {
                                    // Unary plus signs are dropped, so only the count of minus
                                    // signs decides the sign below.
                                    expression = expression.Replace("+", "");
                                    match = null;
                                    if (no != 7)
                                    {
                                        // The three groups are the leading signs and OPEN_MARK,
                                        // the digits and point, and any trailing CLOSE_MARK. The
                                        // outer groups are kept in the formatted text.
                                        pattern = @"([^0-9\.]*)([0-9\.]+)(.*)";
                                        match = Regex.Match(expression, pattern);
                                        value1 = match.Groups[2].Value;
                                        refValue = value1.ToDecimal();
                                        value3 = refValue.ToString();
                                        // When a point was typed, the formatted text keeps the
                                        // converted integer part and the fraction exactly as
                                        // typed. If "01.50" converts to 1.50, value3 becomes "1" +
                                        // ".50".
                                        int p = value1.IndexOf(".");
                                        if (p > -1)
                                        {
                                            value3 = value3.Substring(0, (value3 + ".").IndexOf(".")) + value1.Substring(p);
                                        }

                                        // An odd count of minus signs negates the value: "--5"
                                        // gives 5, while "-5" and "---5" give -5.
                                        if ((expression.Length - expression.Replace("-", "").Length) % 2 != 0)
                                        {
                                            refValue = refValue * id;
                                        }
                                    }
                                    else
                                    {
                                        // A variable term keeps its name in the formatted text
                                        // (value3), while value1 holds its value as text for the
                                        // check below. A variable set to null counts as 0.
                                        pattern = @"([^a-z]*)([a-z][0-9a-z]+)(.*)";
                                        match = Regex.Match(expression, pattern);
                                        refValue = variables[match.Groups[2].Value] ?? 0M;
                                        value1 = refValue.ToString();
                                        value3 = match.Groups[2].Value;
                                        refValue = value1.ToDecimal();
                                        if ((expression.Length - expression.Replace("-", "").Length) % 2 != 0)
                                        {
                                            refValue = refValue.Value * id;
                                        }
                                    }
                                    decimal myvalue;
                                    // The term is accepted only if its text survives a round trip
                                    // through decimal. value1 is normalized by stripping leading
                                    // zeros, dropping a trailing point and restoring a missing
                                    // leading 0, then compared with the parsed value's ToString.
                                    // "007" becomes "7" and ".5" becomes "0.5", and both match. A
                                    // literal with more digits than decimal holds is rounded, so
                                    // the strings differ and オーバーフロー is returned.
                                    if (decimal.TryParse(value1, out myvalue))
                                    {
                                        string typed = value1.TrimStart('0');
                                        if (typed.EndsWith(".")) typed = typed.Substring(0, typed.Length - 1);
                                        if (typed.Length == 0 || typed.StartsWith(".")) typed = "0" + typed;
                                        if (typed == myvalue.ToString())
                                        {
                                            newExpression = match.Groups[1].Value + value3 + match.Groups[3].Value;
                                            calcError = ExpressionCalcError.Success;
                                            break;
                                        }
                                    }
                                    calcError = ExpressionCalcError.オーバーフロー;
                                    break;
                                }
                        }
                        // Leaves the rule loop after the first matching rule, whether or not its
                        // branch succeeded.
                        break;
                    }
                }
            }
            catch (OverflowException ex)
            {
                // Exceptions are turned into error codes here, so a nested Calc call reports
                // failure through its return value instead of throwing.
                calcError = ExpressionCalcError.オーバーフロー;
                ExceptionUtility.DebugException(ex);
            }
            catch (DivideByZeroException ex)
            {
                calcError = ExpressionCalcError.ゼロで除算;
                ExceptionUtility.DebugException(ex);
            }
            catch (Exception ex)
            {
                // Any other exception, such as an index or key lookup failure on malformed text,
                // becomes a syntax error.
                calcError = ExpressionCalcError.構文エラー;
                ExceptionUtility.DebugException(ex);
            }

            return calcError;
        }
        


        /// <summary>
        /// 変数値を消去
        /// </summary>
        public void ClearVariable()
        {
            // Removes all registered variables. GetResult calls this before binding the
            // temperatures.
            variables.Clear();
        }


        /// <summary>
        /// 変数削除
        /// </summary>
        /// <param name="variableName">変数名</param>
        public void RemoveVariable(String variableName)
        {
            // The name is lowercased as in AddVariable, so removal ignores case.
            variableName = variableName.ToLower();
            if (variables.ContainsKey(variableName))
            {
                variables.Remove(variableName);
            }
        }


        /// <summary>
        /// 変数値を取得
        /// </summary>
        /// <param name="variableName">変数名</param>
        /// <returns>取得結果</returns>
        public decimal? GetVariable(String variableName)
        {
            // An unknown name yields 0 rather than null, but a registered name whose value is null
            // still returns null.
            variableName = variableName.ToLower();
            if(variables.ContainsKey(variableName))
            {
                return variables[variableName];
            }
            return 0M;
        }


        /// <summary>
        /// 変数値を登録or変更
        /// </summary>
        /// <param name="variableName">変数名</param>
        /// <param name="value">値</param>
        public void AddVariable(String variableName, decimal? value)
        {
            // Adds the variable or overwrites it. Keys are stored lowercased to match the
            // lowercased formula text.
            variableName = variableName.ToLower();
            if (variables.ContainsKey(variableName) == false)
            {
                variables.Add(variableName, value);
            }
            else
            {
                variables[variableName] = value;
            }
        }


        #region "列挙体"

        /// <summary>
        /// 計算式計算エラーコード
        /// </summary>
        public enum ExpressionCalcError
        {
            /// <summary>
            /// 処理に成功
            /// </summary>
            Success,
            /// <summary>
            /// 計算式の構文エラー
            /// </summary>
            構文エラー,
            /// <summary>
            /// 演算オーバーフロー
            /// </summary>
            オーバーフロー,
            /// <summary>
            /// ゼロでの除算による演算エラー
            /// </summary>
            ゼロで除算
        }

        #endregion
    }
}
