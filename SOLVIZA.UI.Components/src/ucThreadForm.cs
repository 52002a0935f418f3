/*
 * Dialog base that decides at construction whether it is shown from the UI thread or from another
 * thread, by checking whether the top form in the shared ucForm list needs Invoke. Off-thread
 * dialogs are pushed onto the static _SDCFormList while shown, owned by the form below, and the
 * foreground form is restored when they close. The close helpers first disable the affected
 * windows, then cancel the topmost form and hook its Disposed event to repeat, so forms close one
 * at a time from the top until the target position is reached. The Home key in that mode posts
 * close or F7 messages down the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLVIZA.Core;
using SOLVIZA.Windows.Forms;
using System.Windows.Forms;
using XmasCE.OS;
using XmasCE.IO.Log;

namespace SOLVIZA.UI.Components
{
	public class ucThreadForm : ucForm
	{
		protected bool _InSOLVIZAThread = true;
		/// <summary>
		/// If the shared list is empty, the form keeps counting as being on the UI thread.
		/// </summary>
		public ucThreadForm()
		{
			this.InterceptHomeKey = true;
			lock (FormListLocker)
			{
				if (_ucFormList.Count > 0)
				{
					ucForm form = _ucFormList.Last();
					if (form.InvokeRequired)
					{
						_InSOLVIZAThread = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns a copy, so callers can iterate while dialogs are added or removed.
		/// </summary>
		public static List<ucForm> SDCFormList
		{
			get
			{
				return new List<ucForm>(_SDCFormList);
			}
		}
		protected static List<ucForm> _SDCFormList = new List<ucForm>();
		public override DialogResult ShowDialog()
		{
			if (_InSOLVIZAThread)
			{
				return base.ShowDialog();
			}
			else
			{
				// The new dialog is owned by the one currently on top so that it stays above it. An
				// SDCBaseForm has entered the list already and is not made its own owner (Mono moves
				// a shown form whose owner changes under its hidden foster window).
				if (_SDCFormList.Count > 0 && _SDCFormList.Last() != this)
				{
					this.Owner = _SDCFormList.Last();
				}
				// A refusal from PermitShowDialog beeps and returns No before the form enters the
				// list.
				if (PermitShowDialog != null)
				{
					if (!PermitShowDialog())
					{
						Sound.Error();
						return DialogResult.No;
					}
				}
				_SDCFormList.Add(this);
				// The status bar moves to the form's SDC status bar instead.
				if (StatusBarVisible)
				{
					StatusBarVisible = false;
					this.SDCStatusBarVisible = true;
				}
				_ForegroundForm = this;
				DialogResult ret = base.ShowDialog();
				// After the modal loop ends, the foreground falls back to the new top of the SDC
				// list, or else to the last ucForm.
				_SDCFormList.Remove(this);
				if (_SDCFormList.Count > 0)
					_ForegroundForm = _SDCFormList.Last();
				else
				{
					lock (FormListLocker)
					{
						if (_ucFormList.Count > 0)
							_ForegroundForm = _ucFormList.Last();
						else
							_ForegroundForm = null;
					}
				}
				return ret;
			}
		}

		protected override void OnHomeFunctionKeyPress(Keys key)
		{
			if (_InSOLVIZAThread)
			{
				ExecuteFunctionKeyPressHandler(key);
			}
			else
			{
				// Walks from the top down to position 1, never touching position 0. Each form is
				// sent a close until one below the top intercepts the Home key; that one receives
				// an F7 down and up and the walk stops.
				for (int i = _SDCFormList.Count - 1; i > 0; i--)
				{
					ucForm f = _SDCFormList[i];
					if (f != null)
					{
						if (f.InterceptHomeKey && i != (_SDCFormList.Count - 1))
						{
							Native.PostMessage(f.Handle, (uint)WMKeys.KEYDOWN, (IntPtr)Keys.F7, IntPtr.Zero);
							Native.PostMessage(f.Handle, (uint)WMKeys.KEYUP, (IntPtr)Keys.F7, IntPtr.Zero);
							break;
						}
						else
						{
							Native.PostMessage(f.Handle, (uint)WMSystem.CLOSE, IntPtr.Zero, IntPtr.Zero);
						}
					}
				}
			}
		}
		/// <summary>
		/// 返回到主页面。
		/// </summary>
		public void ToMainHome()
		{
			if (_InSOLVIZAThread)
			{
				LogHelper.WriteDebug(typeof(ucThreadForm), "_InSOLVIZAThread");
				BackToHome();
			}
			else
			{
				LogHelper.WriteDebug(typeof(ucThreadForm), "CloseAllToMainForms");
				CloseAllForms();
			}
		}
		/// <summary>
		/// 关闭SDC线程打开的所有界面
		/// </summary>
		public void CloseAllForms()
		{
			try
			{
				DiableAllForms();
				ucForm childForm = null;
				int index = _SDCFormList.Count - 1;
				LogHelper.WriteDebug(typeof(ucThreadForm), string.Format("index{0}", index));
				if (index >= 0)
				{
					childForm = _SDCFormList[index];
					LogHelper.WriteDebug(typeof(ucThreadForm), string.Format("{0}",childForm.Name));
					if (index >= 0)
					{
						childForm.Disposed += (e, v) =>
						{
							LogHelper.WriteDebug(typeof(ucThreadForm), string.Format("aa{0}", childForm.Name));
							CloseAllForms();
						};
					}
					childForm.DialogResult = DialogResult.Cancel;
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteError(this.GetType(), ex.ToString());
			}
		}
		/// <summary>
		/// 关闭SDC线程打开的界面遍历到第一个MainForm
		/// </summary>
		public void CloseAllToMainForms()
		{
			try
			{
				DiableAllForms();
				ucForm childForm = null;
				int index = _SDCFormList.Count - 1;
				if (index >= 0)
				{
					childForm = _SDCFormList[index];
					if (index > 0)
					{
						childForm.Disposed += (e, v) =>
						{
							CloseAllToMainForms();
						};
					}
					childForm.DialogResult = DialogResult.Cancel;
				}
			}
			catch(Exception ex)
			{
				LogHelper.WriteError(this.GetType(),ex.ToString());
			}
		}
		/// <summary>
		/// 关闭某个具体界面
		/// </summary>
		/// <param name="form"></param>
		public void CloseSpecificForm(ucThreadForm form)
		{
			try
			{
				DisableSpecificForms(form);
				int formIndex = _SDCFormList.IndexOf(form);
				int index = _SDCFormList.Count - 1;
				ucForm childForm = null;
				if (formIndex >= 0 && index >= formIndex)
				{
					childForm = _SDCFormList[index];
					if (index > formIndex)
					{
						childForm.Disposed += (e, v) =>
						{
							CloseSpecificForm(form);
						};
					}
					childForm.DialogResult = DialogResult.Cancel;
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteDebug(this.GetType(),ex.ToString());
			}
		}
		/// <summary>
		/// 关闭某个具体界面后的所有打开的子类界面，不包括本身界面
		/// </summary>
		/// <param name="form"></param>
		public void CloseSpecificSubForms(ucThreadForm form)
		{
			try
			{
				DisableSpecificSubForms(form);
				int formIndex = _SDCFormList.IndexOf(form);
				int index = _SDCFormList.Count - 1;
				ucForm childForm = null;
				if (formIndex >= 0 && index >= formIndex + 1)
				{
					childForm = _SDCFormList[index];
					if (index > formIndex + 1)
					{
						childForm.Disposed += (e, v) =>
						{
							CloseSpecificSubForms(form);
						};
					}
					childForm.DialogResult = DialogResult.Cancel;
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteError(this.GetType(),ex.ToString());
			}
		}
		/// <summary>
		/// 使某个具体界面之后打开的所有界面失效，不包括本身界面
		/// </summary>
		/// <param name="form"></param>
		public void DisableSpecificSubForms(ucThreadForm form)
		{
			int formIndex = _SDCFormList.IndexOf(form);
			int index = _SDCFormList.Count - 1;
			ucForm childForm = null;
			while (index >= formIndex + 1)
			{
				try
				{
					childForm = _SDCFormList[index];
					Native.EnableWindow(childForm.Handle, false);
				}
				catch (Exception ex)
				{
					LogHelper.WriteFatal(this.GetType(),ex.ToString());
				}
				index--;
			}
		}

		/// <summary>
		/// 使某个具体界面及其之后打开的所有界面失效
		/// </summary>
		/// <param name="form"></param>
		public void DisableSpecificForms(ucThreadForm form)
		{
			// With formIndex at -1 the loop runs down to position 0.
			int formIndex = _SDCFormList.IndexOf(form);
			int index = _SDCFormList.Count - 1;
			ucForm childForm = null;
			while (index >= formIndex && index >= 0)
			{
				try
				{
					childForm = _SDCFormList[index];
					Native.EnableWindow(childForm.Handle, false);
				}
				catch (Exception ex)
				{
					LogHelper.WriteFatal(this.GetType(), ex.ToString());
				}
				index--;
			}
		}

		/// <summary>
		/// 使SDC线程打开的所有界面失效
		/// </summary>
		public void DiableAllForms()
		{
			foreach (Form form in _SDCFormList)
			{
				Native.EnableWindow(form.Handle, false);
			}
		}
	}
}
