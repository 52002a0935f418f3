/*
 * Keeps one shared lock state, created lazily through Entity, plus a change event, an Enabled
 * flag, a parent control and a prompt callback for other code to use.
 */
namespace SOLVIZA.Windows
{
	public class ScreenLocker
	{
		public event OnScreenLockChangedEventHandler OnScreenLockChanged = null;
		private bool locked = false;
		public bool Locked
		{
			get { return locked; }
			set
			{
				// Fires only on a real change and before the field is stored, so handlers reading
				// Locked still see the old value.
				if (value != locked && OnScreenLockChanged != null)
					OnScreenLockChanged(value);
				locked = value;
			}
		}
		private bool enabled;
		public bool Enabled
		{
			get => enabled;
			set => enabled = value;
		}
		private static ScreenLocker entity = null;
		public static ScreenLocker Entity
		{
			get
			{
				if (entity == null) entity = new ScreenLocker();
				return entity;
			}
		}
		private ScreenLocker()
		{
		}
		private System.Windows.Forms.Control lockParent = null;
		public System.Windows.Forms.Control LockParent
		{
			set { lockParent = value; }
			get { return lockParent; }
		}
		public OnScreentLockPromptHandler OnScreentLockPrompt = null;
	}
}
