/*
 * Declares state and events for the partial AutomationManager: a project field, two stored handler
 * delegates, and request events whose arguments pair a string-keyed dictionary or an InputChild
 * with an InputChild array or a bool.
 */
using NiVE2.Core;
using NiVE2.Plugin.Interface;
using NiVE2.CodeDom.Automation;
using NiVE2.Utils;
using System;
using System.Collections.Generic;

namespace NiVE2
{
	internal partial class AutomationManager : IAutomationManager
	{
		/// <summary>
		/// Starts as null, so code reading it must allow for no project being set.
		/// </summary>
		private Project project = null;

		private EventHandler<RequestValueEventArgs<InputChild, InputChild[]>> childItemsRequest = null;

		private EventHandler<HistoryEventArgs> historyHandler = null;

		#region イベント

		public event EventHandler<RequestValueEventArgs<Dictionary<string, object>, InputChild[]>> LoadFileRequest = null;

		public event EventHandler<RequestValueEventArgs<Dictionary<string, object>, InputChild[]>> NewColorImageRequest = null;

		public event EventHandler<RequestValueEventArgs<Dictionary<string, object>, InputChild[]>> NewCompositionRequest = null;

		public event EventHandler<RequestValueEventArgs<InputChild, bool>> InputRemoveCheck = null;

		#endregion
	}
}
