namespace quaravan.Core.Client
{
  /// <summary>
  /// With default Newtonsoft settings, unset properties are still sent inside "data" as JSON null.
  /// </summary>
  class UpdateConfigClientOperation : ClientOperation
  {
    // we use nullable ints/bools as properties
    // to force the Client to somehow react to
    // updates (or to none if all properties have
    // unchanged values)
    public int? LocalPrintServerPort { get; set; }
    public bool? PclXlFastAnalysis { get; set; }
    public bool? PclXlDeepAnalysis { get; set; }

    public UpdateConfigClientOperation(string clientId) : base(clientId)
    {
    }
  }
}
