using System.Windows.Controls;

namespace Meltazo
{
	/// <summary>
	/// Base of the main window's pages
	/// </summary>
	public class MeltazoPage : UserControl
	{
		public virtual void ResetPage(bool AUpdateNow)
		{
		}

		public virtual void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
		{
		}

		public virtual void UnloadPage()
		{
		}

		public virtual void StopActivities()
		{
		}
	}
}
