/*
 * Central exception reporting that routes exceptions to replaceable handlers. ProcessException and
 * DebugException first check the global IsProcessException switch, which isForce overrides. They
 * then call the per-call customAction or, failing that, the settable default delegate, which by
 * default logs at error or debug level. The Try overloads run code, report any exception through
 * DebugException, and return whether the code succeeded.
 */
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Reflection;

namespace AlriDex.Common
{
    /// <summary>
    /// 例外処理ユーティリティクラス
    /// </summary>
    public static class ExceptionUtility
    {
        #region ロガー

        /// <summary>
        /// ロガー
        /// </summary>
        private static ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        #endregion

        #region Prop

        /// <summary>
        /// 例外処理を行うかどうか
        /// </summary>
        public static bool IsProcessException { get; set; } = true;

        /// <summary>
        /// ProcessExceptionDefaultメソッドのデリゲート
        /// </summary>
        public static Action<Exception, string> ProcessExceptionDefaultAction { get; set; } = ProcessExceptionDefault;

        /// <summary>
        /// DebugExceptionDefaultメソッドのデリゲート
        /// </summary>
        public static Action<Exception, string> DebugExceptionDefaultAction { get; set; } = DebugExceptionDefault;

        #endregion

        #region メソッド

        /// <summary>
        /// 例外処理
        /// </summary>
        /// <param name="ex">例外</param>
        /// <param name="message">メッセージ</param>
        public static void ProcessExceptionDefault(Exception ex, string message = "申し訳ございません。予期せぬエラーが発生しました。")
        {
            if (ex == null) { return; }
            logger.LogError(ex, message);
        }

        /// <summary>
        /// デバッグ用 例外処理
        /// </summary>
        /// <param name="ex">例外</param>
        /// <param name="message">メッセージ</param>
        public static void DebugExceptionDefault(Exception ex, string message = "■■■Exception Infomation■■■\r\n")
        {
            logger.LogDebug(message, ex);
        }

        /// <summary>
        /// 例外処理
        /// </summary>
        /// <param name="ex">例外</param>
        /// <param name="message">メッセージ</param>
        /// <param name="isForce">強制的に処理する</param>
        /// <param name="customAction">例外処理</param>
        public static void ProcessException(Exception ex, string message = "申し訳ございません。予期せぬエラーが発生しました。", bool isForce = false, Action<Exception, string> customAction = null)
        {
            // When IsProcessException is false nothing happens unless isForce is true. Setting
            // ProcessExceptionDefaultAction to null silences every call that supplies no
            // customAction.
            if (IsProcessException == false && isForce == false) { return; }

            var action = customAction ?? ProcessExceptionDefaultAction;
            if (action == null) { return; }

            action.Invoke(ex, message);
        }

        /// <summary>
        /// デバッグ用 例外処理
        /// </summary>
        /// <param name="ex">例外</param>
        /// <param name="message">メッセージ</param>  
        /// <param name="isForce">強制的に処理する</param>        
        /// <param name="customAction">例外処理</param>
        public static void DebugException(this Exception ex, string message = "■■■Exception Infomation■■■\r\n", bool isForce = false, Action<Exception, string> customAction = null)
        {
            // Uses the same gating as ProcessException but falls back to
            // DebugExceptionDefaultAction. As an extension method it can be called as
            // ex.DebugException().
            if (IsProcessException == false && isForce == false) { return; }

            var action = customAction ?? DebugExceptionDefaultAction;
            if (action == null) { return; }

            action.Invoke(ex, message);
        }

        /// <summary>
        /// trycatch
        /// </summary>
        /// <param name="action">処理内容</param>
        /// <returns>処理の結果(try catch)</returns>
        public static bool Try(Action action)
        {
            try
            {
                // A null action counts as success and returns true, whereas the Func overload
                // returns false for null.
                action?.Invoke();
                return true;
            }
            catch (Exception ex)
            {
                DebugException(ex);
                return false;
            }
        }

        /// <summary>
        /// trycatch
        /// </summary>
        /// <param name="func">処理内容</param>
        /// <returns>処理の結果(try catch)</returns>
        public static bool Try(Func<bool> func)
        {
            if (func == null) { return false; }

            try
            {
                // The function's own result is passed through, so false means either that it
                // returned false or that it threw; only a throw is logged.
                return func.Invoke();
            }
            catch (Exception ex)
            {
                DebugException(ex);
                return false;
            }
        }

        #endregion
    }
}
