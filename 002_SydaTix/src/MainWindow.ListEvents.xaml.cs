/*
 * Handles the operator console window's mouse, selection, drag-and-drop and ribbon events.
 * Selecting a row in a list copies it into a matching selected-item field and its view model.
 * Later double-clicks and drops read those fields. Those gestures choose an action from a stored
 * setting or the DropOptions prompt, pass it through Globals.LastPopUpAction, and run the matching
 * command handler. Call control goes through TAPI or socket calls depending on
 * Globals.ConnectionType. The search box, the panel resize buttons and the group text and page
 * buttons also read or write settings through BReg.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SydaTix.ClassCustom;
using SydaTix.ClassData;
using SydaTix.ClassGlobals;
using Telerik.Windows.Controls;
using DR;

namespace SydaTix
{
	public partial class MainWindow: Window
	{
		#region action pieces
		private void extensionGroupsLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Takes the first added item, so a selection change that only removes items throws and
			// is ignored. When a search string is active, the new group re-runs that search
			// instead of listing the group's members.
			try { ClassCustom.egData o = (ClassCustom.egData)e.AddedItems[0]; this.myExtGroups.SelectedEG = o; this.SelectedEG = o.Description; this.SelectedEGType = o.Etype;
				if (string.IsNullOrEmpty(this.SearchString))
				{ this.getExtsGroup(o.Description); }
				else
				{ this.getExtsSearch(this.SearchString); }
			}
			catch { }
		}
		private void searchclearButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{ this.searchBox.Text = ""; this.searchBox.Focus(); }
			catch { }
		}
		private void extensionLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// The search box text "Predictive Transfer" acts as a marker. While it is shown,
				// picking a row sends the row's index and the ProductKey setting in a background
				// web request, so the UI does not wait for it.
				if (this.searchBox.Text == "Predictive Transfer")
				{
					int tx = this.extensionLV.SelectedIndex;
					if (tx >= 0)
					{ try { Task.Factory.StartNew(() => { Dlib.GetPageContent("https://reseller.example/reseller/pt.aspx?pk=" + BReg.GetKey("ProductKey") + "&c=" + tx.ToString()); }); } catch { }}
				}
			}
			catch { }
			// clicked extension
			try
			{
				// The remaining steps record the clicked extension. They store it in the view
				// model and in a cacheExt copy that the double-click, drop and command handlers
				// read. The user's details then load on a worker thread.
				ClassCustom.extData o = (ClassCustom.extData)e.AddedItems[0];
				this.myExt.SelectedEXT = o;
				this.mySelectedExt = new ClassGlobals.Globals.cacheExt(o.Ext, o.Name, o.Title, o.Department, 0, o.Email, o.Upn, o.Office);
				Task.Factory.StartNew(() => { this.loadSelectedUser(true); });
			}
			catch { }
		}
		private void extensionLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Climbs from the clicked element to its nearest Control ancestor, so the type-name
			// test below sees the list row, not a text block or border inside it.
			DependencyObject o = (DependencyObject)e.OriginalSource;
			while (!(o is Control))
			{ o = VisualTreeHelper.GetParent(o); }
			if (o.GetType().Name.Contains("ListViewItem"))
			{
				// mySelectedExt is filled by extensionLV_SelectionChanged. An empty name means no
				// extension has been chosen, so nothing happens.
				if (!(string.IsNullOrEmpty(this.mySelectedExt.Name)))
				{
					// LastPopUpAction is the shared channel between this handler and the
					// DropOptions dialog. It is cleared first so a value left by an earlier
					// gesture cannot fire an action here.
					ClassGlobals.Globals.LastPopUpAction = "";
					// With no calls of the operator's own, the only choice is to dial. If the
					// target already has a channel on its main call, the operator must confirm
					// first.
					if (this.myCalls.MyCallObjects.Count == 0)
					{
						if (string.IsNullOrEmpty(Globals.getExtensionMainCall(this.mySelectedExt.Ext).Channel))
						{ ClassGlobals.Globals.LastPopUpAction = "CALL"; }
						else
						{ if (MessageBox.Show(this, this.mySelectedExt.Name + " is on a call, you really want to call them?", "Confirm Call Action", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
							{ ClassGlobals.Globals.LastPopUpAction = "CALL"; }
						}
					}
					else
					{
						// With calls present, the DefaultActionExtDC setting decides. "PROMPT"
						// opens DropOptions at the mouse position, and any other value is used
						// directly as the action name.
						if (ClassGlobals.BReg.GetKey("DefaultActionExtDC") == "PROMPT")
						{
							DropOptions DropOptions = new DropOptions(this.mySelectedExt.Ext, this.mySelectedExt.Name, this.mySelectedCall.State, false, false, false, true, this.PointToScreen(Mouse.GetPosition(null)));
							DropOptions.ShowDialog();
						}
						else
						{ ClassGlobals.Globals.LastPopUpAction = ClassGlobals.BReg.GetKey("DefaultActionExtDC"); }
					}

					// Matches the action string against the five names and runs the corresponding
					// command handler with null arguments. An unknown or empty string does
					// nothing.
					if (!string.IsNullOrEmpty(ClassGlobals.Globals.LastPopUpAction))
					{ if (ClassGlobals.Globals.LastPopUpAction == "TRANSFER")
						{ this.TransferCommandBinding_Executed(null, null); }
						if (ClassGlobals.Globals.LastPopUpAction == "SUPTRANSFER")
						{ this.SupTransferCommandBinding_Executed(null, null); }
						if (ClassGlobals.Globals.LastPopUpAction == "PARKFOR")
						{ this.ParkForCommandBinding_Executed(null, null); }
						if (ClassGlobals.Globals.LastPopUpAction == "VMTRANSFER")
						{ this.VMTransferCommandBinding_Executed(null, null); }
						if (ClassGlobals.Globals.LastPopUpAction == "CALL")
						{ this.MakeCallCommandBinding_Executed(null, null); }
					}
				}
			}
		}
		private void myCallsLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				DependencyObject o = (DependencyObject)e.OriginalSource;
				while (!(o is Control))
				{ o = VisualTreeHelper.GetParent(o); }
				// Acts only on a real row and only when the selected call has a channel.
				if (o.GetType().Name.Contains("ListViewItem") && !string.IsNullOrEmpty(this.mySelectedCall.Channel))
				{
					// The same state mapping is used for both connection types: RING answers, TALK
					// holds and HOLD resumes. TAPI calls also pass the call's extension and the
					// MyPhone setting, while socket calls need only the channel.
					if (ClassGlobals.Globals.ConnectionType == "TAPI")
					{
						if (this.mySelectedCall.State == "RING")
						{ ClassGlobals.Globals.answercall(this.mySelectedCall.Channel, this.mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone")); }
						if (this.mySelectedCall.State == "TALK")
						{ ClassGlobals.Globals.holdcall(this.mySelectedCall.Channel, this.mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone")); }
						if (this.mySelectedCall.State == "HOLD")
						{ ClassGlobals.Globals.unholdcall(this.mySelectedCall.Channel, this.mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone")); }

					}
					else
					{
						if (this.mySelectedCall.State == "RING")
						{ ClassGlobals.Globals.SocketanswerCall(this.mySelectedCall.Channel); }
						if (this.mySelectedCall.State == "TALK")
						{ ClassGlobals.Globals.SocketholdCall(this.mySelectedCall.Channel); }
						if (this.mySelectedCall.State == "HOLD")
						{ ClassGlobals.Globals.SocketunholdCall(this.mySelectedCall.Channel); }
					}
					// Refreshes the operator's own call details after the state change is sent.
					this.loadMyInfo();
				}
			}
			catch { }
		}
		private void myPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// ClickCount 2 lets a double-click anywhere on this panel act like a double-click
				// on the selected call row.
				if (e.ClickCount == 2 && !string.IsNullOrEmpty(this.mySelectedCall.Channel))
				{
					{
						if (ClassGlobals.Globals.ConnectionType == "TAPI")
						{
							if (this.mySelectedCall.State == "RING")
							{ ClassGlobals.Globals.answercall(this.mySelectedCall.Channel, this.mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone")); }
							if (this.mySelectedCall.State == "TALK")
							{ ClassGlobals.Globals.holdcall(this.mySelectedCall.Channel, this.mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone")); }
							if (this.mySelectedCall.State == "HOLD")
							{ ClassGlobals.Globals.unholdcall(this.mySelectedCall.Channel, this.mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone")); }

						}
						else
						{
							if (this.mySelectedCall.State == "RING")
							{ ClassGlobals.Globals.SocketanswerCall(this.mySelectedCall.Channel); }
							if (this.mySelectedCall.State == "TALK")
							{ ClassGlobals.Globals.SocketholdCall(this.mySelectedCall.Channel); }
							if (this.mySelectedCall.State == "HOLD")
							{ ClassGlobals.Globals.SocketunholdCall(this.mySelectedCall.Channel); }
						}
						this.loadMyInfo();
					}
				}
			}
			catch { }
		}

		private void ExpandMyCalls_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Grows the panel by 5 only while it is under 600. Because the check happens
				// before adding, a panel at 599 becomes 604. The new height is saved to
				// MyCallsHeight.
				if (this.myCallsLV.Height < 600)
				{ this.myCallsLV.Height = this.myCallsLV.Height + 5;
					BReg.SetKey("MyCallsHeight", this.myCallsLV.Height.ToString());
				}
			}
			catch { }
		}
		private void ShrinkMyCalls_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Shrinks in steps of 5 only while the panel is above 5, so it cannot reach zero
				// or a negative value.
				if (this.myCallsLV.Height > 5)
				{ this.myCallsLV.Height = this.myCallsLV.Height - 5;
					BReg.SetKey("MyCallsHeight", this.myCallsLV.Height.ToString());
				}
			}
			catch { }
		}
		private void ExpandLO_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Same stepping as the call list, with the height saved under LOHeight.
				if (this.locationObjectsLV.Height < 600)
				{ this.locationObjectsLV.Height = this.locationObjectsLV.Height + 5;
					BReg.SetKey("LOHeight", this.locationObjectsLV.Height.ToString());
				}
			}
			catch { }
		}
		private void ShrinkLO_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.locationObjectsLV.Height > 5)
				{ this.locationObjectsLV.Height = this.locationObjectsLV.Height - 5;
					BReg.SetKey("LOHeight", this.locationObjectsLV.Height.ToString());
				}
			}
			catch { }
		}

		private void ExpandPark_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Same stepping, with the height saved under ParkingLotHeight.
				if (this.parkingLotLV.Height < 600)
				{ this.parkingLotLV.Height = this.parkingLotLV.Height + 5;
					BReg.SetKey("ParkingLotHeight", this.parkingLotLV.Height.ToString());
				}
			}
			catch { }
		}
		private void ShrinkPark_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.parkingLotLV.Height > 5)
				{ this.parkingLotLV.Height = this.parkingLotLV.Height - 5;
					BReg.SetKey("ParkingLotHeight", this.parkingLotLV.Height.ToString());
				}
			}
			catch { }
		}

		private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The predictive transfer marker text is excluded so that showing it does not start a
			// directory search.
			if (this.searchBox.Text != "Predictive Transfer")
			{
				try
				{
					// Restarting on every keystroke lets each delayed search below detect whether
					// newer typing arrived during its wait.
					this.stopwatch.Restart();
					// Clearing the box restores the unfiltered views: the selected group's
					// extensions, the global list and the chosen address book category. Location
					// objects are reloaded with an empty filter only when SearchLO is "1".
					if (this.searchBox.Text.Length == 0)
					{
						this.SearchString = "";
						this.getExtsGroup(this.SelectedEG);
						try
						{ this.getGlobalAll(); }
						catch { }
						try
						{ this.getMyABCategory(this.myabCat.SelectedItem.ToString()); }
						catch { }
                        if (BReg.GetKey("SearchLO") == "1")
						{ this.loadLO(""); }
                    }
					// Whitespace-only text matches neither branch, so the current lists stay as
					// they are.
					if (this.searchBox.Text.Length > 0 && !(string.IsNullOrEmpty(this.searchBox.Text.Trim())))
					{ Task.Factory.StartNew(() =>
						{ Thread.Sleep(this.searchSleepwait);
							if (this.stopwatch.ElapsedMilliseconds > this.searchSleep)
							{ this.Dispatcher.Invoke(() =>
								{ this.getExtsSearch(this.searchBox.Text.Replace("'", ""));
									this.getMyABSearch(this.searchBox.Text.Replace("'", ""));
									this.getGlobalSearch(this.searchBox.Text.Replace("'", ""));
									this.SearchString = this.searchBox.Text.Replace("'", "");
                                    if (BReg.GetKey("SearchLO") == "1")
									{ this.loadLO(this.SearchString); }
								});
							}
						});
					}
				}
				catch { }
			}
		}
		private void Button_SourceUpdated(object sender, DataTransferEventArgs e)
		{
		}
		private void myCallsLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// clicked call item
			try
			{
				// Looks up the call by channel and line and shares it through
				// Globals.selectedCall, where code outside this window can read the operator's
				// current call.
				ClassCustom.mycallData o = (ClassCustom.mycallData)e.AddedItems[0];
				this.myCalls.SelectedMYCALL = o;
				this.mySelectedCall = this.getMyCallItem(o.Channel, o.Line);
				ClassGlobals.Globals.selectedCall = this.mySelectedCall;
				this.loadMyInfo();
			}
			catch { }
			try
			{
				// Predictive transfer runs only when the PredictiveTransfer setting is "1" and the
				// operator has calls. It runs on a worker thread.
				if (BReg.GetKey("PredictiveTransfer") == "1" && ClassGlobals.Globals.myCalls.Count > 0)
				{
					Task.Factory.StartNew(() =>
					{ this.newPredictiveTransfer(); });
				}
			}
			catch { }
		}
		private void sbCPU_MouseDown(object sender, MouseButtonEventArgs e)
		{
			int workerThreads;
			int portThreads;
			// A double-click on this status item shows the thread pool's available worker and I/O
			// completion thread counts.
			if (e.ClickCount == 2)
			{
				ThreadPool.GetAvailableThreads(out workerThreads, out portThreads);
				MessageBox.Show(this, "Available threads: " + workerThreads.ToString() + " / " + portThreads.ToString());
			}
		}
		private void parkingLotLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// clicked parking lot item
			try
			{
				ClassCustom.parkData o = (ClassCustom.parkData)e.AddedItems[0];
				this.myPark.SelectedPARK = o;
				this.mySelectedPark = o;
			}
			catch { }
		}

		private void parkingLotLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				DependencyObject o = (DependencyObject)e.OriginalSource;
				while (!(o is Control))
				{ o = VisualTreeHelper.GetParent(o); }
				if (o.GetType().Name.Contains("ListViewItem"))
				{
					// Dials the slot number of the selected parking row, using TAPI or the socket
					// connection.
					if (!string.IsNullOrEmpty(this.mySelectedPark.Slot))
                    {
                        if (ClassGlobals.Globals.ConnectionType == "TAPI") 
							ClassGlobals.Globals.makecall(this.mySelectedPark.Slot);
						else
							ClassGlobals.Globals.SocketmakeCall(this.mySelectedPark.Slot);
					}
					// Asks WPF to re-check the CanExecute state of all commands, because the call
					// list may change after dialing.
					try
					{ CommandManager.InvalidateRequerySuggested(); }
					catch { }
				}
			}
			catch { }
		}
		private void myCallsLV_MouseMove(object sender, MouseEventArgs e)
		{
			// start drag
			try
			{
				Point point;
				Vector diff;
				DataObject dobj;

				point = e.GetPosition(null);
				// startPoint is recorded in PreviewMouseLeftButtonDown. The drag begins only after
				// the pointer moves past the system's minimum drag distance on either axis with
				// the left button held.
				diff = this.startPoint - point;

				if (e.LeftButton == MouseButtonState.Pressed)
				{
					if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
					{
						{ dobj = new DataObject("myFormat", this.mySelectedCall); DragDrop.DoDragDrop((DependencyObject)(e.Source), dobj, DragDropEffects.Copy); }
					}
				}
			}
			catch { }
		}
		private void myCallsLV_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{this.startPoint = e.GetPosition(null);}
			catch { }
		}

		private void locationObjectsLV_DragEnter(object sender, DragEventArgs e)
		{
			try
			{
				// Refuses drops whose data lacks the "myFormat" format and drags that start on
				// this same list.
				if (!e.Data.GetDataPresent("myFormat") || sender == e.Source)
				{ e.Effects = DragDropEffects.None; }
			}
			catch { }
		}
		private void locationObjectsLV_Drop(object sender, DragEventArgs e)
		{
			// drop on call your destination
			try
			{
				// Selects the row under the drop point so SelectionChanged updates mySelectedLO
				// before it is read as the target. A drop off any row leaves a null container, and
				// the resulting exception ends the handler.
				FrameworkElement FE = (FrameworkElement)(e.OriginalSource);
				ListViewItem LVI = (ListViewItem)(locationObjectsLV.ItemContainerGenerator.ContainerFromItem(FE.DataContext));
				LVI.IsSelected = true;
				
				ClassGlobals.Globals.LastPopUpAction = "";

				// DefaultActionLODD picks the action for drops on location objects. The true flag
				// passed to DropOptions here marks a location target, unlike the extension drops.
				if (ClassGlobals.BReg.GetKey("DefaultActionLODD") == "PROMPT")
				{
					DropOptions DropOptions = new DropOptions(this.mySelectedLO.Number, this.mySelectedLO.Name, this.mySelectedCall.State, true, false, false, false, this.PointToScreen(Mouse.GetPosition(null)));
					DropOptions.ShowDialog();
				}
				else
				{ ClassGlobals.Globals.LastPopUpAction = ClassGlobals.BReg.GetKey("DefaultActionLODD"); }

				// Location targets support only transfer, supervised transfer and call.
				if (!string.IsNullOrEmpty(ClassGlobals.Globals.LastPopUpAction))
				{
					if (ClassGlobals.Globals.LastPopUpAction == "TRANSFER")
					{ this.TransferCallLOCommandBinding_Executed(null, null); }
					if (ClassGlobals.Globals.LastPopUpAction == "SUPTRANSFER")
					{ this.SupTransferCallLOCommandBinding_Executed(null, null); }
					if (ClassGlobals.Globals.LastPopUpAction == "CALL")
					{ this.MakeCallLOCommandBinding_Executed(null, null); }
				}
			}
			catch { }
		}
		private void locationObjectsLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// clicked location objects item
			try { this.mySelectedLO = (ClassCustom.loData)e.AddedItems[0]; this.myLO.SelectedLO = (ClassCustom.loData)e.AddedItems[0]; }
			catch { }
		}
		private void locationObjectsLV_DragOver(object sender, DragEventArgs e)
		{
			try
			{
				// Highlights the row under the pointer during the drag so the operator can see the
				// target.
				FrameworkElement FE = (FrameworkElement)(e.OriginalSource);
				ListViewItem LVI = (ListViewItem)(locationObjectsLV.ItemContainerGenerator.ContainerFromItem(FE.DataContext));
				LVI.IsSelected = true;
			}
			catch { }
		}
		private void locationObjectsLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// double click for call
			try
			{
				DependencyObject o = (DependencyObject)e.OriginalSource;
				while (!(o is Control))
				{ o = VisualTreeHelper.GetParent(o); }
				if (o.GetType().Name.Contains("ListViewItem"))
				{
					ClassGlobals.Globals.LastPopUpAction = "";

					// With no calls of the operator's own, a double-click always dials. Unlike the
					// extension list, it does not check whether the target is busy.
					if (this.myCalls.MyCallObjects.Count == 0)
					{ ClassGlobals.Globals.LastPopUpAction = "CALL"; }
					else
					{
						if (ClassGlobals.BReg.GetKey("DefaultActionLODC") == "PROMPT")
						{
							DropOptions DropOptions = new DropOptions(this.mySelectedLO.Number, this.mySelectedLO.Name, this.mySelectedCall.State, true, false, false, true, this.PointToScreen(Mouse.GetPosition(null)));
							DropOptions.ShowDialog();
						}
						else
						{ ClassGlobals.Globals.LastPopUpAction = ClassGlobals.BReg.GetKey("DefaultActionLODC"); }
					}

					if (!string.IsNullOrEmpty(ClassGlobals.Globals.LastPopUpAction))
					{ if (ClassGlobals.Globals.LastPopUpAction == "TRANSFER")
						{ this.TransferCallLOCommandBinding_Executed(null, null); }
						if (ClassGlobals.Globals.LastPopUpAction == "SUPTRANSFER")
						{ this.SupTransferCallLOCommandBinding_Executed(null, null); }
						if (ClassGlobals.Globals.LastPopUpAction == "CALL")
						{ this.MakeCallLOCommandBinding_Executed(null, null); }
					}
				}
			}
			catch { }
		}
		private void parkingLotLV_DragEnter(object sender, DragEventArgs e)
		{
			// drag over for parkinglot item
			try
			{
				// Parking is accepted only while the selected call is in the TALK state.
				if (sender == e.Source || this.mySelectedCall.State != "TALK")
				{ e.Effects = DragDropEffects.None; }
			}
			catch { }
		}
		private void parkingLotLV_Drop(object sender, DragEventArgs e)
		{
			// A drop parks the selected call. ParkCommandBinding_Executed reads mySelectedCall, so
			// no drop data is used.
			try
			{ this.ParkCommandBinding_Executed(null, null); }
			catch { }
		}
		private void extensionLV_DragEnter(object sender, DragEventArgs e)
		{
			// drag over for extension item
			try
			{
				if (!e.Data.GetDataPresent("myFormat") || sender == e.Source)
				{ e.Effects = DragDropEffects.None; }
			}
			catch { }
		}
		private void extensionLV_DragOver(object sender, DragEventArgs e)
		{
			try
			{
				// Keeps the extension under the pointer selected, which updates mySelectedExt
				// through extensionLV_SelectionChanged.
				FrameworkElement FE = (FrameworkElement)(e.OriginalSource);
				ListViewItem LVI = (ListViewItem)(extensionLV.ItemContainerGenerator.ContainerFromItem(FE.DataContext));
				LVI.IsSelected = true;
			}
			catch { }
		}
		private void extensionLV_Drop(object sender, DragEventArgs e)
		{
			try
			{
				FrameworkElement FE = (FrameworkElement)(e.OriginalSource);
				ListViewItem LVI = (ListViewItem)(extensionLV.ItemContainerGenerator.ContainerFromItem(FE.DataContext));
				LVI.IsSelected = true;

				ClassGlobals.Globals.LastPopUpAction = "";

				// Same decision flow as the extension double-click, but driven by the
				// DefaultActionExtDD setting and without the no-calls shortcut.
				if (ClassGlobals.BReg.GetKey("DefaultActionExtDD") == "PROMPT")
				{
					DropOptions DropOptions = new DropOptions(this.mySelectedExt.Ext, this.mySelectedExt.Name, this.mySelectedCall.State, false, false, false, false, this.PointToScreen(Mouse.GetPosition(null)));
					DropOptions.ShowDialog();
				}
				else
				{ ClassGlobals.Globals.LastPopUpAction = ClassGlobals.BReg.GetKey("DefaultActionExtDD"); }

				if (!string.IsNullOrEmpty(ClassGlobals.Globals.LastPopUpAction))
				{ if (ClassGlobals.Globals.LastPopUpAction == "TRANSFER")
					{ this.TransferCommandBinding_Executed(null, null); }
					if (ClassGlobals.Globals.LastPopUpAction == "SUPTRANSFER")
					{ this.SupTransferCommandBinding_Executed(null, null); }
					if (ClassGlobals.Globals.LastPopUpAction == "PARKFOR")
					{ this.ParkForCommandBinding_Executed(null, null); }
					if (ClassGlobals.Globals.LastPopUpAction == "VMTRANSFER")
					{ this.VMTransferCommandBinding_Executed(null, null); }
					if (ClassGlobals.Globals.LastPopUpAction == "CALL")
					{ this.MakeCallCommandBinding_Executed(null, null); }
				}
			}
			catch { }
		}
		private void myabLV_DragEnter(object sender, DragEventArgs e)
		{
			try
			{
				if (!e.Data.GetDataPresent("myFormat") || sender == e.Source)
				{ e.Effects = DragDropEffects.None; }
			}
			catch { }
		}
		private void myabLV_DragOver(object sender, DragEventArgs e)
		{
			try
			{
				// Clears the selection first because this list can hold several selected items,
				// and the drop handler reads SelectedItems[0].
				this.myabLV.SelectedItems.Clear();
				FrameworkElement FE = (FrameworkElement)(e.OriginalSource);
				ListViewItem LVI = (ListViewItem)(this.myabLV.ItemContainerGenerator.ContainerFromItem(FE.DataContext));
				LVI.IsSelected = true;
			}
			catch { }
		}
		private void myabLV_Drop(object sender, DragEventArgs e)
		{
			try
			{
				FrameworkElement FE = (FrameworkElement)(e.OriginalSource);
				ListViewItem LVI = (ListViewItem)(this.myabLV.ItemContainerGenerator.ContainerFromItem(FE.DataContext));
				LVI.IsSelected = true;

				ClassGlobals.Globals.LastPopUpAction = "";

				if (ClassGlobals.BReg.GetKey("DefaultActionMYABDD") == "PROMPT")
				{
					// The address book row is cast to cacheAB to supply the number and name. The
					// second flag passed to DropOptions marks an address book target.
					DropOptions DropOptions = new DropOptions(((ClassGlobals.Globals.cacheAB)this.myabLV.SelectedItems[0]).Number, ((ClassGlobals.Globals.cacheAB)this.myabLV.SelectedItems[0]).Name, this.mySelectedCall.State, false, true, false, false, this.PointToScreen(Mouse.GetPosition(null)));
					DropOptions.ShowDialog();
				}
				else
				{ ClassGlobals.Globals.LastPopUpAction = ClassGlobals.BReg.GetKey("DefaultActionMYABDD"); }

				if (!string.IsNullOrEmpty(ClassGlobals.Globals.LastPopUpAction))
				{ if (ClassGlobals.Globals.LastPopUpAction == "TRANSFER")
					{ this.TransferCallMYABCommandBinding_Executed(null, null); }
					if (ClassGlobals.Globals.LastPopUpAction == "SUPTRANSFER")
					{ this.SupTransferCallMYABCommandBinding_Executed(null, null); }
					if (ClassGlobals.Globals.LastPopUpAction == "CALL")
					{ this.MakeCallMYABCommandBinding_Executed(null, null); }
				}
			}
			catch { }
		}
		private void ribCompanyPic_Click(object sender, RoutedEventArgs e)
		{
		}
		private void ribTextGroupButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The chosen gallery row's name column selects the paging group.
				DataRow s = ((DataRowView)GroupTextGalleryCombo.SelectedItem).Row;
				SqlConnection con = new SqlConnection(BData.DBConnString);
				List<string> y = new List<string> ();
				try
				{
					con.Open();
					SqlCommand command = new SqlCommand();
					command.Connection = con;
					command.CommandText = "select number as ext, name from devices_table where number in (select ext from paginggroups_table where type='TEXT' and name=@name)";
					if (ClassGlobals.Globals.IsVLANGroup(s["name"].ToString()))
					{command.CommandText = "select number as ext, name from devices_table where number in (select ext from registeredphones_table where ipaddr like (select vlan +'%' from pagingvlan_table where name=@name))"; }
					command.Parameters.AddWithValue("@name", s["name"].ToString());
					SqlDataReader rdr = null;
					rdr = command.ExecuteReader();
					// Each member becomes an "ext,name" string for the message window.
					while (rdr.Read())
					{ y.Add(rdr.GetString(0).ToString() + "," + rdr.GetString(1).ToString()); }
				}
				catch { }
				finally
				{ if (con != null) { con.Dispose(); 	} }
				// The message window opens only when the group has members. The sender is the
				// Extension setting and that extension's cached name.
				if (y.Count > 0)
				{ var cext = BReg.GetKey("Extension"); MessageToPhone MessageToPhone = new MessageToPhone("", s["name"].ToString(), cext, ClassGlobals.Globals.getCachedExt(cext).Name, "", true, y); MessageToPhone.Show(); }
			}
			catch { }
		}
		private void ribPageGroupButton_Click(object sender, RoutedEventArgs e)
		{
			{
				try
				{
					// The selected group's name is sent with this operator's phone IP address.
					DataRow s = ((DataRowView)GroupPageGalleryCombo.SelectedItem).Row;
					string me = ClassGlobals.Globals.GetMyPhonesIP();
					// Writes a PAGEGROUP record, blocks on the modal progress dialog, then writes
					// PAGEGROUPSTOP after it closes. The stop record therefore always follows the
					// dialog's close, unless an earlier step throws.
					ClassGlobals.Globals.PMInsertMessage(s["name"].ToString(), "VOICE", me, "", "", "", "", "", "", "", "", "PAGEGROUP");
					PagingInProgress PagingInProgress = new PagingInProgress("", s["name"].ToString());
					PagingInProgress.ShowDialog();
					ClassGlobals.Globals.PMInsertMessage(s["name"].ToString(), "VOICE", me, "", "", "", "", "", "", "", "", "PAGEGROUPSTOP");
				}
				catch { }
			}
		}
		#endregion
	}
}
