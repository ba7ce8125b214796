/*
 * Controls how a form supplied by an IFlashWindow owner is shown and how it flashes for attention.
 * When minimized flashing is supported, the form starts minimized and can be shown and flashed
 * without restoring it. The owner's firstNormalEvent then fires once, on the first resize to
 * Normal; otherwise it fires on Shown. Activating the form stops any flashing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DSLib.com.lanmeno.dslib.form.ctrl
{
	public class FormFlashCtrl
	{
		public IFlashWindow flashOwner;

		public Form targetForm;

		/// <summary>
		/// Static, so it applies to every controller and must be set before construction to affect
		/// the initial minimized state.
		/// </summary>
		public static bool isSupportMinimizedFlash = true;

		private bool isFireFirstNormalEvent;

		public FormFlashCtrl(IFlashWindow owner)
		{
			flashOwner = owner;
			targetForm = flashOwner.getForm();
			if (isSupportMinimizedFlash)
			{
				targetForm.WindowState = FormWindowState.Minimized;
			}
			targetForm.Shown += new EventHandler(TargetForm_Shown);
			targetForm.Activated += new EventHandler(TargetForm_Activated);
			targetForm.Resize += new EventHandler(TargetForm_Resize);
		}

		/// <summary>
		/// Setting Normal here is what triggers the one-time firstNormalEvent through the Resize
		/// handler.
		/// </summary>
		public void ShowForm()
		{
			if (!targetForm.Visible)
			{
				targetForm.Show();
			}
			targetForm.WindowState = FormWindowState.Normal;
			targetForm.Activate();
		}

		public void NotifyForm()
		{
			if (!targetForm.Visible)
			{
				if (isSupportMinimizedFlash)
				{
					ShowWithMinimum();
				}
			}
			else
			{
				NotifyThisForm();
			}
		}

		/// <summary>
		/// Show leaves WindowState as it is, so a form still minimized from the constructor appears
		/// only as a flashing taskbar entry.
		/// </summary>
		protected void ShowWithMinimum()
		{
			targetForm.Show();
			util.FlashWindowHelper.Flash(targetForm, 6u);
		}

		protected void NotifyThisForm()
		{
			// Flashing is skipped when the form already holds the foreground.
			if (GetForegroundWindow() != targetForm.Handle)
			{
				util.FlashWindowHelper.Flash(targetForm, 6u);
			}
		}

		private void TargetForm_Shown(object sender, EventArgs e)
		{
			if (!isSupportMinimizedFlash)
			{
				flashOwner.firstNormalEvent();
			}
		}

		private void TargetForm_Activated(object sender, EventArgs e)
		{
			util.FlashWindowHelper.Stop(targetForm);
		}

		private void TargetForm_Resize(object sender, EventArgs e)
		{
			if (isSupportMinimizedFlash && !isFireFirstNormalEvent && targetForm.WindowState == FormWindowState.Normal)
			{
				isFireFirstNormalEvent = true;
				flashOwner.firstNormalEvent();
			}
		}

		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();
	}
}
