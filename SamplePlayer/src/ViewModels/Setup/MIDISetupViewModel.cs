/*
 * Loads the stored MIDI input and output configs, the device lists and the channel list from
 * MIDIService when constructed, and keeps the two MIDIConfig objects as shared state. The device
 * and channel setters write straight into those objects, so saving only has to persist them. The
 * bank and preset lists arrive later through InitMIDISetupMessage. The view must call Loaded after
 * that message, because preset reloading on bank change is held off until then. Save persists both
 * configs, broadcasts them and the updated app settings, then sends a closed message with refresh
 * true. Cancel sends that message with refresh false.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.MIDIMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.BankServices;
using SamplePlayer.Services.MIIDIServices;
using SamplePlayer.Services.PresetServices;
using SamplePlayer.Services.SystemServices;
using System.Collections.ObjectModel;
using System.Windows;
namespace SamplePlayer.ViewModels.Setup
{
	public class MIDISetupViewModel : ViewModelBase
	{
		// Properties.
		// Commands.
		public RelayCommand CmdSave { get; private set; }
		public RelayCommand CmdCancel { get; private set; }
		public RelayCommand CmdMap { get; private set; }
		public RelayCommand CmdMapPreset { get; private set; }

		// Models.
		// MIDIChannels.
		public ObservableCollection<string> MIDIChannels { get; set; }

		// MIDI_In.
		private MIDIDevice selectedMIDIDevice_In;
		private MIDIDevice selectedMIDIDevice_Out;

		private ObservableCollection<MIDIDevice> midiDevices_In;
		public ObservableCollection<MIDIDevice> MIDIDevices_In
		{
			get { return midiDevices_In; }
			set
			{
				midiDevices_In = value;
				RaisePropertyChanged(() => MIDIDevices_In);
			}
		}


		public MIDIDevice SelectedMIDIDevice_In
		{
			get { return selectedMIDIDevice_In; }
			set
			{
				selectedMIDIDevice_In = value;
				RaisePropertyChanged(() => SelectedMIDIDevice_In);

				// Writes the choice into the held input config, so SaveAndCloseWindow persists it
				// without copying fields back.
				midiConfig_In.MIDIDevice = SelectedMIDIDevice_In;
			}
		} 
		
		// MIDI_Out.
		private ObservableCollection<MIDIDevice> midiDevices_Out;
		public ObservableCollection<MIDIDevice> MIDIDevices_Out
		{
			get { return midiDevices_Out; }
			set
			{
				midiDevices_Out = value;
				RaisePropertyChanged(() => MIDIDevices_Out);
			}
		}

		public MIDIDevice SelectedMIDIDevice_Out
		{
			get { return selectedMIDIDevice_Out; }
			set
			{
				selectedMIDIDevice_Out = value;
				RaisePropertyChanged(() => SelectedMIDIDevice_Out);

				midiConfig_Out.MIDIDevice = SelectedMIDIDevice_Out;
			}
		}

		// Banks.
		private ObservableCollection<Bank> banks;
		public ObservableCollection<Bank> Banks
		{
			get { return banks; }
			set
			{ 
				banks = value;
				RaisePropertyChanged(() => Banks);
			}
		}

		private Bank selectedBank;
		public Bank SelectedBank
		{
			get { return selectedBank; }
			set
			{
				selectedBank = value;
				RaisePropertyChanged(() => SelectedBank);

				// While Startup is true (from LoadModels until the view calls Loaded), the init
				// handler's own bank assignment must not clear the preset; the handler sets
				// Presets and SelectedPreset itself right after.
				if(Startup == true) { return; }

				// A preset from the previous bank no longer applies; with none selected, mapping
				// is opened with preset ID -1.
				SelectedPreset = null;
				if (SelectedBank != null)
				{
					PresetService presetService = new PresetService();
					Presets = presetService.GetPresets(SelectedBank.ID, false);
				}
			}
		}

		// Presets.
		private ObservableCollection<Preset> presets;
		public ObservableCollection<Preset> Presets
		{
			get { return presets; }
			set
			{
				presets = value;
				RaisePropertyChanged(() => Presets);
			}
		}

		private Preset selectedPreset;
		public Preset SelectedPreset
		{
			get { return selectedPreset; }
			set
			{
				selectedPreset = value;
				RaisePropertyChanged(() => SelectedPreset);
			}
		}


		// Variables.
		private bool ignoreMIDIBankChange;
		private long currentPresetID;
		private long currentBankID;

		private int selectedMIDIChannelReceive;
		private int selectedMIDIChannelTransmit;

		private MIDIConfig midiConfig_In;
		private MIDIConfig midiConfig_Out;

		/// <summary>
		/// Guards SelectedBank's side effects; set true in LoadModels and false only by Loaded.
		/// </summary>
		private bool Startup;

		// Services. 
		private MIDIService midiService;




		// Constructor.
		public MIDISetupViewModel()
		{
			// LoadServices must run before LoadModels, because LoadModels calls midiService.
			LoadCommands();
			LoadServices();
			LoadModels();
		}


		// Getters and setters.
		public int SelectedMIDIChannelReceive
		{
			get { return selectedMIDIChannelReceive; }
			set
			{
				selectedMIDIChannelReceive = value;
				RaisePropertyChanged(() => SelectedMIDIChannelReceive);

				midiConfig_In.Channel = selectedMIDIChannelReceive;
			}
		}

		public int SelectedMIDIChannelTransmit
		{
			get { return selectedMIDIChannelTransmit; }
			set
			{
				selectedMIDIChannelTransmit = value;
				RaisePropertyChanged(() => SelectedMIDIChannelTransmit);

				midiConfig_Out.Channel = selectedMIDIChannelTransmit;
			}
		}

		public bool IgnoreMIDIBankChange
		{
			get { return ignoreMIDIBankChange; }
			set 
			{ 
				ignoreMIDIBankChange = value;
				RaisePropertyChanged(() => IgnoreMIDIBankChange);
			}
		}

		



		// Methods.
		private void LoadCommands()
		{
			CmdSave = new RelayCommand(() => { SaveAndCloseWindow(); } );
			CmdCancel = new RelayCommand(() => { CloseWindow(false); } );
			CmdMap = new RelayCommand(() => { CommandReceived_Map(""); });
			CmdMapPreset = new RelayCommand(() => { CommandReceived_Map("Preset"); });
		}

		private void LoadServices()
		{
			midiService = new MIDIService();

			Messenger.Default.Register<InitMIDISetupMessage>(this, OnMessageReceived_InitSetup);
			Messenger.Default.Register<MIDIMappingSetupWindowClosedMessage>(this, OnMessageReceived_MIDIMappingSetupClosed);
			Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
		}

		private void LoadModels()
		{
			// Assigns backing fields rather than properties, because the channel setters write
			// into midiConfig_In and midiConfig_Out, which are not loaded yet. A missing stored
			// config leaves the channel at 1.
			selectedMIDIChannelReceive = 1;
			selectedMIDIChannelTransmit = 1;
			Startup = true;

			MIDIChannels = midiService.GetMIDIChannels();
			midiDevices_In = midiService.GetMIDIDevices_In();
			midiDevices_Out = midiService.GetMIDIDevices_Out();


			midiConfig_In = midiService.GetMIDIConfig_In();
			midiConfig_Out = midiService.GetMIDIConfig_Out();

			if (midiConfig_In != null)
			{
				if(midiConfig_In.MIDIDevice != null)
				{
					// Goes through the property so bindings are notified; the setter writes the
					// same device back into the config.
					SelectedMIDIDevice_In = midiConfig_In.MIDIDevice;
				}
				// Backing field again, so the stored channel is not written back into the config.
				selectedMIDIChannelReceive = midiConfig_In.Channel;
			}

			if (midiConfig_Out != null)
			{
				if (midiConfig_Out.MIDIDevice != null)
				{
					SelectedMIDIDevice_Out = midiConfig_Out.MIDIDevice;
				}
				selectedMIDIChannelTransmit = midiConfig_Out.Channel;
			}
		}



		/// <summary>
		/// The message carries the bank and preset IDs the window was opened for. Banks is filled
		/// before SelectedBank is set, so the list already holds the bank when the selection change
		/// is raised.
		/// </summary>
		private void OnMessageReceived_InitSetup(InitMIDISetupMessage obj)
		{
			currentPresetID = obj.PresetID;
			currentBankID = obj.BankID;

			BankService bankService = new BankService();
			Bank bank = bankService.GetBankByID(currentBankID);


			PresetService presetService = new PresetService();
			Preset preset = presetService.GetPresetByID(currentPresetID, currentBankID);


			Banks = bankService.GetBanks();
			SelectedBank = bank;


			Presets = presetService.GetPresets(currentBankID, false);
			SelectedPreset = preset;

			// The ignore flag lives in the app settings from the IoC container, not in the MIDI
			// configs.
			AppSettings appSettings = SimpleIoc.Default.GetInstance<IAppSettingsService>().ReadAppSettings();

			IgnoreMIDIBankChange = appSettings.IgnoreMIDIBankChange;



		}

		/// <summary>
		/// Called by the view once loaded; after this, picking a bank clears the preset and reloads
		/// that bank's presets.
		/// </summary>
		public void Loaded()
		{
			Startup = false;
		}

		/// <summary>
		/// When the mapping window reports it closed, asks the window host to close the dialog
		/// registered as MIDIMappingSetupWindow.
		/// </summary>
		private void OnMessageReceived_MIDIMappingSetupClosed(MIDIMappingSetupWindowClosedMessage obj)
		{
			CloseWindowDialogMessage msg = new CloseWindowDialogMessage("MIDIMappingSetupWindow");
			Messenger.Default.Send(msg);
		}

		private void CommandReceived_Map(string windowNameSuffix)
		{
			// Builds the window name. "" opens "MIDIMappingSetupWindow", and "Preset" opens
			// "MIDIMappingSetupWindow_Preset".
			if (windowNameSuffix != "") { windowNameSuffix = "_" + windowNameSuffix; }

			long presetID = -1;
			if (SelectedPreset != null) { presetID = SelectedPreset.ID; }

			OpenWindowDialogMessage msg = new OpenWindowDialogMessage("MIDIMappingSetupWindow" + windowNameSuffix, presetID, SelectedBank.ID);
			Messenger.Default.Send(msg); 
		}



		/// <summary>
		/// refresh is false from Cancel and true from Save, telling the receiver whether settings
		/// changed.
		/// </summary>
		private void CloseWindow(bool refresh)
		{
			MIDISetupWindowClosedMessage msg = new MIDISetupWindowClosedMessage(refresh);
			Messenger.Default.Send(msg);
		}

		private void SaveAndCloseWindow()
		{
			// Persists both configs before broadcasting them, so listeners get the saved values.
			midiService.SaveMIDIConfig_In(midiConfig_In);
			midiService.SaveMIDIConfig_Out(midiConfig_Out);

			MIDIConfig_In_ChangedMessage configInChanged = new MIDIConfig_In_ChangedMessage(midiConfig_In);
			Messenger.Default.Send(configInChanged);


			MIDIConfig_Out_ChangedMessage configOutChanged = new MIDIConfig_Out_ChangedMessage(midiConfig_Out);
			Messenger.Default.Send(configOutChanged);

			IAppSettingsService appSettingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();

			// Takes the settings held in memory and changes only IgnoreMIDIBankChange, so the other
			// fields are passed back as they are.
			AppSettings appSettings = appSettingsService.GetAppSettings();
			appSettings.IgnoreMIDIBankChange = IgnoreMIDIBankChange;

			appSettingsService.SetAppSettings(appSettings);
			appSettingsService.SaveAppSettings(appSettings);

			AppSettingsChangedMessage settingsChanged = new AppSettingsChangedMessage(appSettings);
			Messenger.Default.Send(settingsChanged);

			CloseWindow(true);
		}

		/// <summary>
		/// Every window's closing broadcasts this message, so only the matching name triggers
		/// cleanup. Unregistering stops this instance from reacting to later init or close
		/// messages.
		/// </summary>
		private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
		{
			if (obj.WindowName == "MIDISetupWindow")
			{
				base.Cleanup();
				midiService = null;

				Messenger.Default.Unregister<InitMIDISetupMessage>(this, OnMessageReceived_InitSetup);
				Messenger.Default.Unregister<MIDIMappingSetupWindowClosedMessage>(this, OnMessageReceived_MIDIMappingSetupClosed);
				Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
			}
		}

	}


}
