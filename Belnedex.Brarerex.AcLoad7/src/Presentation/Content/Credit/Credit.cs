namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Credit
{
    public class Credit
    {
        /// <summary>
        /// This default text is shown when CreditWindow receives no Credit.
        /// </summary>
        public string Copyright { get; set; } = "©Belnedex Consulting Inc. All Rights Reserved.";
    }
}
