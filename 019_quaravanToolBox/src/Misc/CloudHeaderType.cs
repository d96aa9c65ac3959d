namespace quaravan.ToolBox.Misc
{
    /* ConvertToPdf: create PDF from file */
    /* GetEmailAndConvert: get mail from server, create PDF and store in S3 bucket */
    public enum CloudHeaderType
    {
        /// <summary>
        /// The values are tied to the stated operations.
        /// </summary>
        ConvertToPdf = 0,
        GetEmailAndConvert = 1
    }
}
