using System;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// 帳票テンプレートのセル位置（シート名・列・行）
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class XlCellAttribute : Attribute
    {
        /// <summary>シート名</summary>
        public string SheetName { get; set; }

        /// <summary>列（A～）</summary>
        public char Column { get; set; }

        /// <summary>行</summary>
        public int Row { get; set; }
    }
}
