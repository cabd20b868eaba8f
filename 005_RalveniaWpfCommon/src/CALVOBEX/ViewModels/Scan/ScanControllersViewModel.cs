/*
 * Lets the user scan for controllers through a GplDiscoveryManager, pick one, edit its IP address,
 * subnet and gateway, make it blink, and close the dialog with or without a connect request. The
 * constructor enables the manager, subscribes to its events and starts a scan right away. Dispose
 * undoes the subscriptions and disables the manager, so the two form a pair. Scan, node and
 * property events are queued through BeginInvoke before they touch the collection or the command
 * states. The outcome reaches the owner through PerformDone.
 */
#region Uses

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using Ralvenia.Common.Communication.Managers.Discovery;
using Ralvenia.Common.Communication.Protocols.GplDiscovery;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

#endregion

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Scan
{
	class ScanControllersViewModel : ViewModelBase
	{
		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Required")]
		private readonly INotificationService notificationService;
		private readonly GplDiscoveryManager gplDiscoveryManager;
		private readonly bool allowConnection;

		private NodeID selectedController;

		private string newIpAddress;
		private string newSubnet;
		private string newGateway;

		#region Properties

		/// <summary>
		/// Filled only from the manager's Nodes when a scan completes, and cleared by OnScan before
		/// each new scan.
		/// </summary>
		public ExtendedObservableCollection<NodeID> ScannedControllers { get; private set; }

		public NodeID SelectedController
		{
			[DebuggerStepThrough]
			get { return selectedController; }
			set
			{
				// A changed selection refills the edit fields and then re-evaluates the commands.
				// A null selection sets all three fields to empty strings.
				if (UpdateValue(value, ref selectedController, "SelectedController"))
				{
					UpdateEditInformation();
					UpdateCommandStates();
				}
			}
		}

		public string NewIPAddress
		{
			[DebuggerStepThrough]
			get { return newIpAddress; }
			set
			{
				if (UpdateValue(value, ref newIpAddress, "NewIPAddress"))
				{
					UpdateCommandStates();
				}
			}
		}

		public string NewSubnet
		{
			[DebuggerStepThrough]
			get { return newSubnet; }
			set
			{
				if (UpdateValue(value, ref newSubnet, "NewSubnet"))
				{
					UpdateCommandStates();
				}
			}
		}

		public string NewGateway
		{
			[DebuggerStepThrough]
			get { return newGateway; }
			set
			{
				if (UpdateValue(value, ref newGateway, "NewGateway"))
				{
					UpdateCommandStates();
				}
			}
		}

		/// <summary>
		/// Called with false by Close and with true by ConnectAndClose. Nothing happens if no
		/// handler is assigned.
		/// </summary>
		public Action<bool> PerformDone { get; set; }

		#endregion

		#region Commands

		public DelegateCommand ScanCommand { get; set; }
		public DelegateCommand ChangeCommand { get; set; }
		public DelegateCommand BlinkNodeCommand { get; set; }
		public DelegateCommand CloseCommand { get; set; }
		public DelegateCommand ConnectAndCloseCommand { get; set; }

		#endregion

		#region Constructors

		public ScanControllersViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService, GplDiscoveryManager gplDiscoveryManager, bool allowConnection)
			: base(languageService, logService)
		{
			this.notificationService = notificationService;
			this.gplDiscoveryManager = gplDiscoveryManager;
			this.allowConnection = allowConnection;

			ScannedControllers = new ExtendedObservableCollection<NodeID>();

			// The manager is enabled and all handlers are attached before PerformScan, so events
			// from the first scan reach this view model.
			this.gplDiscoveryManager.Enable();
			this.gplDiscoveryManager.ErrorDetected += DiscoveryManager_ErrorDetected;
			this.gplDiscoveryManager.ScanCompleted += DiscoveryManager_ScanCompleted;
			this.gplDiscoveryManager.NodeUpdated += DiscoveryManager_NodeUpdated;
			this.gplDiscoveryManager.PropertyChanged += DiscoveryManager_PropertyChanged;

			this.gplDiscoveryManager.PerformScan();

			InitializeCommands();
		}

		#endregion

		private void InitializeCommands()
		{
			CloseCommand = new DelegateCommand(OnClose);
			ChangeCommand = new DelegateCommand(OnChange, CanChange);
			BlinkNodeCommand = new DelegateCommand(OnBlinkNode, CanBlinkNode);
			ScanCommand = new DelegateCommand(OnScan, CanScan);
			ConnectAndCloseCommand = new DelegateCommand(OnConnectAndClose, CanConnectAndClose);
		}

		private void UpdateNodes()
		{
			// AddRange appends without replacing, so the list must already be empty. OnScan clears
			// it, and at construction it starts empty.
			ScannedControllers.AddRange(gplDiscoveryManager.Nodes);

			UpdateCommandStates();
		}

		private void UpdateCommandStates()
		{
			CloseCommand.RaiseCanExecuteChanged();
			ChangeCommand.RaiseCanExecuteChanged();
			BlinkNodeCommand.RaiseCanExecuteChanged();
			ScanCommand.RaiseCanExecuteChanged();
			ConnectAndCloseCommand.RaiseCanExecuteChanged();
		}

		private void UpdateEditInformation()
		{
			var node = SelectedController;
			if (node == null)
			{
				NewIPAddress = string.Empty;
				NewSubnet = string.Empty;
				NewGateway = string.Empty;
				return;
			}
			NewIPAddress = node.IPAddress;
			NewSubnet = node.IPSubNet;
			NewGateway = node.IPGateway;
		}

		private void OnClose()
		{
			PerformDone?.Invoke(false);
		}

		/// <summary>
		/// The command needs a selected node and all three fields parsing as IP addresses. It is
		/// enabled only if at least one parsed value differs from the node's current value. For
		/// example, if only the gateway differs, the command is enabled.
		/// </summary>
		private bool CanChange()
		{
			var node = SelectedController;
			if (node == null)
			{
				return false;
			}
			IPAddress address;
			var isValidSingle = IPAddress.TryParse(NewIPAddress, out address);
			IPAddress subnet;
			var isValidMultiple = IPAddress.TryParse(NewSubnet, out subnet);
			IPAddress gateway;
			var isValidSecondary = IPAddress.TryParse(NewGateway, out gateway);

			if (isValidSingle == false || isValidSecondary == false || isValidMultiple == false)
			{
				return false;
			}
			// The comparison uses the parsed address's ToString form. Text that parses to the
			// node's stored string therefore counts as unchanged.
			return address.ToString() != node.IPAddress || subnet.ToString() != node.IPSubNet || gateway.ToString() != node.IPGateway;
		}

		/// <summary>
		/// Repeats the checks from CanChange instead of relying on them. It writes the parsed
		/// address strings into the node object before passing it to the manager.
		/// </summary>
		private void OnChange()
		{
			var node = SelectedController;
			if (node == null)
			{
				return;
			}

			IPAddress address;
			if (!IPAddress.TryParse(NewIPAddress, out address))
			{
				return;
			}
			IPAddress subnet;
			if (!IPAddress.TryParse(NewSubnet, out subnet))
			{
				return;
			}
			IPAddress gateway;
			if (!IPAddress.TryParse(NewGateway, out gateway))
			{
				return;
			}
			node.IPAddress = address.ToString();
			node.IPSubNet = subnet.ToString();
			node.IPGateway = gateway.ToString();

			// When the manager raises NodeUpdated, the handler below clears the list and starts a
			// fresh scan.
			gplDiscoveryManager.UpdateNode(node);
		}

		private bool CanBlinkNode()
		{
			return SelectedController != null;
		}

		private void OnBlinkNode()
		{
			var node = SelectedController;
			if (node == null)
			{
				return;
			}
			gplDiscoveryManager.BlinkNode(node);
		}

		private bool CanScan()
		{
			// Scanning is blocked while the manager reports background work. The PropertyChanged
			// handler refreshes this state whenever IsBackgroundExecuting changes.
			return gplDiscoveryManager.IsBackgroundExecuting == false;
		}

		private void OnScan()
		{
			// Clearing first stops the next ScanCompleted from appending duplicates of the old
			// entries.
			ScannedControllers.Clear();
			gplDiscoveryManager.PerformScan();
		}

		private bool CanConnectAndClose()
		{
			// Connect is offered only when the creator passed allowConnection as true and a
			// controller is selected.
			return allowConnection && SelectedController != null;
		}

		private void OnConnectAndClose()
		{
			PerformDone?.Invoke(true);
		}


		#region Event Handlers

		private void DiscoveryManager_ScanCompleted(object sender, EventArgs e)
		{
			BeginInvoke(() => UpdateNodes());
		}

		private void DiscoveryManager_ErrorDetected(Exception ex)
		{
			// Unlike the other handlers, errors are passed straight to the notification service
			// without BeginInvoke.
			notificationService.DisplayError(ex, true);
		}

		private void DiscoveryManager_NodeUpdated(object sender, EventArgs e)
		{
			// Any node update triggers a full clear and rescan instead of refreshing that single
			// entry.
			BeginInvoke(() => OnScan());
		}

		private void DiscoveryManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only IsBackgroundExecuting is watched, because CanScan is the only command check
			// that reads the manager.
			if (e.PropertyName == "IsBackgroundExecuting")
			{
				BeginInvoke(() => UpdateCommandStates());
			}
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Runs whatever the disposing flag is. It detaches all four handlers, then disables the
		/// manager enabled in the constructor.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			gplDiscoveryManager.ErrorDetected -= DiscoveryManager_ErrorDetected;
			gplDiscoveryManager.ScanCompleted -= DiscoveryManager_ScanCompleted;
			gplDiscoveryManager.NodeUpdated -= DiscoveryManager_NodeUpdated;
			gplDiscoveryManager.PropertyChanged -= DiscoveryManager_PropertyChanged;
			gplDiscoveryManager.Disable();
			base.Dispose(disposing);
		}

		#endregion
	}
}
