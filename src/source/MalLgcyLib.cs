namespace Meltazo
{
    /// <summary>
    /// Endpoint look-ups through the driver's audio-endpoint library
    /// </summary>
    public static class MalLgcyLib
    {
        /// <summary>
        /// The adapter's line-in recording endpoint id ("" when it has none or the adapter is unknown)
        /// </summary>
        public static string GetLineInEndpointID(string AAdapterName)
        {
            return GetEndpointID(AAdapterName, MeltazoLegacy.CTENDPOINTKIND.CTENDPOINTKIND_LineIn);
        }

        /// <summary>
        /// The adapter's endpoint id of a kind ("" when it has none or the adapter is unknown)
        /// </summary>
        internal static string GetEndpointID(string AAdapterName, MeltazoLegacy.CTENDPOINTKIND AKind)
        {
            char[] szEndpointID = new char[MeltazoLegacy.CTAUDENDPOINT_MAXSTRINGCHARS];
            MeltazoLegacy.CTAUDENDPOINTRESULT result = MeltazoLegacy.CSCTGetAdapterEndpointID(AAdapterName, AKind, szEndpointID, (uint)szEndpointID.Length);
            if (result != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Util.PrintDebug("MalLgcyLib: no " + AKind + " endpoint on \"" + AAdapterName + "\" (" + result + ")");
                return "";
            }
            return Util.ConvertToString(szEndpointID);
        }
    }
}
