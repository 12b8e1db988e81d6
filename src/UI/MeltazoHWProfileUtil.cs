namespace Meltazo
{
	public static class MeltazoHWProfileUtil
	{
		/// <summary>
		/// Name of a usage profile, "" for one it has no name for
		/// </summary>
		public static string GetHWProfileName(uint AMainIndex, uint ASubIndex)
		{
			if (AMainIndex == 66)
			{
				switch (ASubIndex)
				{
					case 1: return MeltazoUtil.GetResourceString("resStrProfileKaraoke");
					case 2: return MeltazoUtil.GetResourceString("resStrProfileChat");
					case 3: return MeltazoUtil.GetResourceString("resStrProfileBroadcast");
					case 4: return MeltazoUtil.GetResourceString("resStrProfileRecording");
				}
			}
			return "";
		}
	}
}
