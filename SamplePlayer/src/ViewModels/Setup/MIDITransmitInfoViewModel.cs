/*
 * Edits the list of MIDI messages (MIDITransmitPackage entries) that one sample button sends. It
 * also provides fixed choice lists for the editor. InitMIDITransmitInfoSetupMessage fills the list
 * from the button's packages and renumbers each entry's Index. Add and delete edit the list using
 * those indices. Save and cancel both send a closed message carrying an array and a refresh flag.
 * Cleanup unregisters only when the closing message names this window.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;



namespace SamplePlayer.ViewModels.Setup
{
	public class MIDITransmitInfoViewModel : ViewModelBase
	{
		// Commands.
		public RelayCommand CmdSave { get; private set; }
		public RelayCommand CmdCancel { get; private set; }

		public RelayCommand AddMIDITransmitInfoCommand { get; private set; }
		public RelayCommand<object> DeleteMIDITransmitInfoCommand { get; private set; }



		public ObservableCollection<string> EventTypes { get; set; }
		public ObservableCollection<string> Channels { get; set; }
		public ObservableCollection<string> Values { get; set; }
		public ObservableCollection<string> Volumes { get; set; }
		public ObservableCollection<string> Velocities { get; set; }


		private string sampleButtonName = "";
		public string SampleButtonName
		{
			get { return sampleButtonName; }
			set 
			{ 
				sampleButtonName = value;
				RaisePropertyChanged(() => SampleButtonName);
			}
		}


		private ObservableCollection<MIDITransmitPackage> midiTransmitInfos;
		public ObservableCollection<MIDITransmitPackage> MIDITransmitInfos
		{
			get { return midiTransmitInfos; }
			set
			{
				midiTransmitInfos = value;
				RaisePropertyChanged(() => MIDITransmitInfos);
			}
		}


		long _presetID;



		// Constructor.
		public MIDITransmitInfoViewModel() 
		{
			LoadCommands();
			LoadServices();
			LoadModels();
		}



		// Methods.
		private void LoadCommands()
		{
			CmdSave = new RelayCommand(() => { SaveAndCloseWindow(); } );
			CmdCancel = new RelayCommand(() => { CloseWindow(false); } );

			AddMIDITransmitInfoCommand = new RelayCommand(() => { OnCommandReceived_AddMIDITransmitInfo(); }, () => { return CanAddMIDITransmitInfo(); }, false);
			// The parameter arrives as object and is unboxed to int in the delete handler, so the
			// binding must pass an int.
			DeleteMIDITransmitInfoCommand = new RelayCommand<object>((index) => { OnCommandReceived_DeleteMIDITransmitInfo(index); });

			RaisePropertyChanged(() => MIDITransmitInfos);
		}

		private void LoadServices()
		{
			Messenger.Default.Register<InitMIDITransmitInfoSetupMessage>(this, OnMessageReceived_InitSetup);
			Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
		}

		private void LoadModels()
		{
			EventTypes = new ObservableCollection<string>();
			Channels = new ObservableCollection<string>();
			Values = new ObservableCollection<string>();
			Volumes = new ObservableCollection<string>();
			Velocities = new ObservableCollection<string>();

			EventTypes.Add("NoteOn");
			EventTypes.Add("NoteOff");
			EventTypes.Add("ProgramChange");
			EventTypes.Add("ControlChange_BankSelectMSB");
			EventTypes.Add("ControlChange:BankSelectLSB");

			// MIDI channels are offered as 1 to 16; values, volumes and velocities as the 7-bit
			// range 0 to 127, all as strings.
			for (int i = 1; i < 17; i++)
			{
				Channels.Add(i.ToString());
			}

			for (int i = 0; i < 128; i++)
			{
				Values.Add(i.ToString());
				Volumes.Add(i.ToString());
				Velocities.Add(i.ToString());
			}

			MIDITransmitInfos = new ObservableCollection<MIDITransmitPackage>();
		}


		private bool CanAddMIDITransmitInfo()
		{
			return true;
		}

		private void OnCommandReceived_AddMIDITransmitInfo()
		{
			MIDITransmitPackage newPackage = new MIDITransmitPackage();
			// The new entry's Index is one above the largest in use, so on a list indexed 0, 2 it
			// gets 3. Deleting does not renumber the rest.
			newPackage.Index = MIDITransmitInfos.Count == 0 ? 0 : MIDITransmitInfos.Max(x => x.Index) + 1;

			MIDITransmitInfos.Add(newPackage);
		}

		private void OnCommandReceived_DeleteMIDITransmitInfo(object index)
		{
			// Only an explicit No cancels; Yes falls through to the removal.
			if (MessageBox.Show("Are you sure you want to remove this MIDI Transmit Command?", "Are You Sure", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
			{
				return;
			}


			// Removes the first entry whose Index matches and returns at once. Continuing the
			// foreach after Remove would throw, because the collection changed during enumeration.
			foreach (MIDITransmitPackage package in MIDITransmitInfos)
			{
				if (package.Index == (int)index)
				{
					MIDITransmitInfos.Remove(package);
					return;
				}
			}
		}




		private void OnMessageReceived_InitSetup(InitMIDITransmitInfoSetupMessage obj)
		{
			SampleButton sampleButton = obj.Obj as SampleButton;
			_presetID = obj.ParentID;

			// Without command info the name and list stay empty, and saving then returns an empty
			// array.
			if (sampleButton.SampleButtonCommandInfo == null) { return; }

			SampleButtonName = sampleButton.CustomName;

			for (int i = 0; i < sampleButton.MIDITransmitPackage.Length; i++)
			{
				MIDITransmitPackage package = sampleButton.MIDITransmitPackage[i];
				// Numbers entries 0 to n-1 in the button's order so delete can find them by Index.
				package.Index = i;
				MIDITransmitInfos.Add(package);
			}
		}

		private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
		{
			if (obj.WindowName == "MIDITransmitInfoSetupWindow")
			{
				base.Cleanup();

				Messenger.Default.Unregister<InitMIDITransmitInfoSetupMessage>(this, OnMessageReceived_InitSetup);
				Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
			}
		}

		

		private void CloseWindow(bool refresh)
		{
			// The array always has the list's length. On cancel it is left unfilled, so two
			// entries give two nulls with refresh false.
			MIDITransmitPackage[] packages = new MIDITransmitPackage[MIDITransmitInfos.Count];

			if (refresh == true)
			{
				for (int i = 0; i < midiTransmitInfos.Count; i++)
				{
					packages[i] = MIDITransmitInfos[i];
				}
			}

			MIDITransmitInfoSetupWindowClosedMessage msg = new MIDITransmitInfoSetupWindowClosedMessage(packages, refresh);
			Messenger.Default.Send(msg);
		}

		/// <summary>
		/// Saving needs no separate step, because the edited list travels to the receiver inside
		/// the closed message.
		/// </summary>
		private void SaveAndCloseWindow()
		{
			CloseWindow(true);
		}
	}
}
