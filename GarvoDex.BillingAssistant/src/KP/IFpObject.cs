namespace GarvoDex.KP
{
    /// <summary>
    /// The invoicing plug-in (KyyApi.dll beside the program) that globalSetting loads.
    /// </summary>
    public interface IFpObject
    {
        string ItemName { get; }
    }
}
