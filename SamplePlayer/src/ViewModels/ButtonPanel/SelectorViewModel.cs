/*
 * Holds the bank and preset lists and their current selection for the button panel, and turns user
 * clicks, sort commands, keyboard keys and incoming MIDI bank/program changes into selection
 * changes. Every selection change goes through the SelectedBank and SelectedPreset setters, which
 * save the choice to the app settings, reload dependent data and broadcast messages to the rest of
 * the UI. The messenger is the only link to other windows: setup windows are opened by sending
 * OpenWindowDialogMessage, and their closing messages trigger a reload. Startup loading fills
 * backing fields directly, so nothing is saved before ApplicationLoadedMessage arrives.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using Models;
using SamplePlayer.Services.ApplicationPreferencesServices;
using SamplePlayer.Services.BankServices;
using SamplePlayer.Services.MIIDIServices;
using SamplePlayer.Services.PresetServices;
using SamplePlayer.Services.SystemServices;

using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.MIDIMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;

namespace SamplePlayer.ViewModels.ButtonPanel
{
	public class SelectorViewModel: ViewModelBase, IDisposable
	{
		#region class variables
		private ObservableCollection<Bank> banks;
		/// <summary>
		/// Banks in BankNumber order, no matter how Banks is displayed; keyboard stepping walks
		/// this list and then looks up the matching displayed bank by ID.
		/// </summary>
		private ObservableCollection<Bank> banksQueue;
		private Bank selectedBank;
		private ObservableCollection<Preset> presets;
		/// <summary>
		/// Presets of the selected bank in PresetNumber order, rebuilt on each bank change; used
		/// only for keyboard stepping.
		/// </summary>
		private ObservableCollection<Preset> presetsQueue;
		private Preset selectedPreset;
		private bool isInEditMode;
		private string editModeLabel;
		/// <summary>
		/// Maps an incoming MIDI program number (the array index) to a preset ID; reloaded per bank
		/// or replaced whole by MIDIMappingChanged_Presets_Message.
		/// </summary>
		private long[] presetMap;
		private bool sortByName_Banks;
		private bool sortByName_Presets;
		/// <summary>
		/// Stays false until ApplicationLoadedMessage says otherwise; while false the selection
		/// setters do not write last-used IDs, so the selection restored at startup cannot
		/// overwrite the saved one.
		/// </summary>
		private bool applicationLoaded;
		private string presetDisplay;
		/// <summary>
		/// Set while a sort command replaces the list, so that restoring the selection skips
		/// saving, reloading and broadcasting.
		/// </summary>
		private bool sortInProgress_Preset;
		private bool sortInProgress_Bank;
		private bool IsRegistered;
		/// <summary>
		/// Copied from settings at startup and kept current by AppSettingsChangedMessage; when
		/// true, MIDI bank change requests are dropped.
		/// </summary>
		private bool _ignoreMIDIBankChange;
		#endregion


		#region services  
		internal DialogService dialogService;
		private MIDIService midiService;
		private PresetService presetService;
		private BankService bankService;
		#endregion


		#region models
		private MIDIConfig MIDIConfig_In;
		private ApplicationPreferences applicationPreferences;
		#endregion


		#region commands
		public RelayCommand CmdShowBankSetupView { get; private set; }
		public RelayCommand CmdShowPresetSetupView { get; private set; }
		public RelayCommand CmdShowMIDISetupView { get; private set; }
		public RelayCommand CmdShowMIDIMonitorWindow { get; private set; }
		public RelayCommand<object> CmdShowSampleButtonSetupView { get; private set; }
		public RelayCommand CmdToggleEditMode { get; private set; }
		public RelayCommand<object> CmdBankSort { get; private set; }
		public RelayCommand<object> CmdPresetSort { get; private set; }
		#endregion


		#region public getters and setters
		public ObservableCollection<Bank> Banks
		{
			get { return this.banks; }
			set
			{
				this.banks = value;
				RaisePropertyChanged(() => this.Banks);
			}
		}

		/// <summary>
		/// Selecting a bank saves its ID, reloads its presets, clears the preset selection and
		/// broadcasts BankChangedMessage; setting the same bank again does nothing at all.
		/// </summary>
		public Bank SelectedBank
		{
			get { return this.selectedBank; }
			set
			{
				if (this.SelectedBank != value)
				{
					this.selectedBank = value;
					RaisePropertyChanged(() => this.SelectedBank);
					// During a bank sort the same bank is put back, so returning here keeps the
					// presets and the preset selection from being reset.
					if (sortInProgress_Bank)
						return;
					if (this.SelectedBank != null)
					{
						IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
						AppSettings currentSettings = settingsService.GetAppSettings();
						if (currentSettings != null && applicationLoaded)
						{
							currentSettings.LastUsed_SelectedBank = this.SelectedBank.ID;
							settingsService.SetAppSettings(currentSettings);

						}
					}

					// Must run before the broadcast so listeners of BankChangedMessage see the new
					// bank's presets; it also sets SelectedPreset to null, which sends its own
					// PresetChangedMessage first.
					this.OnSelectedBankChanged();
					BankChangedMessage message = new BankChangedMessage(this.SelectedBank);
					Messenger.Default.Send<BankChangedMessage>(message);
				
				}
			}
		}

		public ObservableCollection<Preset> Presets
		{
			get { return this.presets; }
			set
			{
				this.presets = value;
				RaisePropertyChanged(() => this.Presets);
			}
		}
		/// <summary>
		/// Unlike SelectedBank there is no equality check, so assigning the same preset still
		/// saves, broadcasts and rebuilds the display text.
		/// </summary>
		public Preset SelectedPreset
		{
			get { return this.selectedPreset; }
			set
			{
				this.selectedPreset = value;
				RaisePropertyChanged(() => this.SelectedPreset);
				if (sortInProgress_Preset)
					return;
				if (this.SelectedPreset != null)
				{
					IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
					AppSettings currentSettings = settingsService.GetAppSettings();
					if (currentSettings != null && applicationLoaded)
					{
						currentSettings.LastUsed_SelectedPreset = this.SelectedPreset.ID;
						settingsService.SetAppSettings(currentSettings);

					}

				}
				PresetChangedMessage message = new PresetChangedMessage(this.SelectedPreset);
				Messenger.Default.Send<PresetChangedMessage>(message);

				if (this.SelectedPreset != null)
				{
					// Shows the number one-based: PresetNumber 0 with CustomName "Drums" becomes
					// "1.  Drums", with two spaces after the dot.
					this.PresetDisplay = (this.SelectedPreset.PresetNumber + 1) + ".  " + this.SelectedPreset.CustomName;
				}
				else
				{
					this.PresetDisplay = "";
				}
				RaisePropertyChanged(() => this.PresetDisplay);
			} 
		}

		public string PresetDisplay
		{
			get { return this.presetDisplay; }
			set
			{
				this.presetDisplay = value;
				RaisePropertyChanged(() => this.PresetDisplay);
			}
		}


		public bool IsInEditMode
		{
			get { return this.isInEditMode; }
			set
			{
				this.isInEditMode = value;
				RaisePropertyChanged(() => this.IsInEditMode);
			}
		}

		public string EditModeLabel
		{
			get { return this.editModeLabel; }
			set
			{
				this.editModeLabel = value;
				RaisePropertyChanged(() => this.EditModeLabel);
			}
		}



		/// <summary>
		/// Every assignment, including the one in RefreshPresets-style resyncs, writes the sort
		/// choice to the app settings; LoadModels sets the backing field instead to avoid that
		/// write at startup.
		/// </summary>
		public bool SortByName_Banks
		{
			get { return this.sortByName_Banks; }
			set
			{
				this.sortByName_Banks = value;
				RaisePropertyChanged(() => this.SortByName_Banks);
				IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
				AppSettings appSettings = settingsService.GetAppSettings();
				appSettings.LastUsed_SortByName_Bank = this.SortByName_Banks;
				settingsService.SetAppSettings(appSettings);
			}
		}

		/// <summary>
		/// Also written by RefreshPresets from the saved setting, which stores the same value back
		/// through SetAppSettings.
		/// </summary>
		public bool SortByName_Presets
		{
			get { return this.sortByName_Presets; }
			set
			{
				this.sortByName_Presets = value;
				RaisePropertyChanged(() => this.SortByName_Presets);
				IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
				AppSettings appSettings = settingsService.GetAppSettings();
				appSettings.LastUsed_SortByName_Preset = this.SortByName_Presets;
				settingsService.SetAppSettings(appSettings);
			}
		}

		#endregion


		#region constructor
		/// <summary>
		/// The order matters: LoadModels reads from the bank, preset and MIDI services that
		/// LoadServices creates.
		/// </summary>
		public SelectorViewModel()
		{
			
			this.LoadCommands();
			this.LoadServices();
			this.LoadModels();
		}
		#endregion


		#region init
		private void LoadCommands()
		{
			// The tag argument is passed along but ShowSampleButtonSetupView only looks at the
			// selected preset.
			this.CmdShowSampleButtonSetupView = new RelayCommand<object>(tag => { ShowSampleButtonSetupView(tag); });
			// The CanExecute checks are evaluated by RelayCommand; the bank setup command is
			// disabled while no bank is selected.
			this.CmdShowBankSetupView = new RelayCommand(() => { this.ShowBankSetupView(); }, () => this.CanShowBankSetupView());
			this.CmdShowMIDISetupView = new RelayCommand(() => { this.ShowMIDISetupView(); });
			this.CmdShowMIDIMonitorWindow = new RelayCommand(() => { this.OnCommandReceived_ShowMIDIMonitorWindow(); });
			this.CmdShowPresetSetupView = new RelayCommand(() => { this.ShowPresetSetupView(); }, () => this.CanShowPresetSetupView());
			this.CmdToggleEditMode = new RelayCommand(() => { this.ToggleEditMode(); });
			this.CmdBankSort = new RelayCommand<object>(sortBy => { OnCommandReceived_BankSort(sortBy); });
			this.CmdPresetSort = new RelayCommand<object>(sortBy => { OnCommandReceived_PresetSort(sortBy); });
		}

		private void LoadServices()
		{
			this.dialogService = new DialogService();
			this.midiService = new MIDIService();
			// The incoming MIDI config supplies the channel that the MIDI bank and program
			// handlers compare against.
			this.MIDIConfig_In = this.midiService.GetMIDIConfig_In();
			this.presetService = new PresetService();
			this.bankService = new BankService();

			// Each registration here has a matching Unregister in OnMessageReceived_Cleanup;
			// adding a handler means adding both.
			Messenger.Default.Register<PresetSetupWindowClosedMessage>(this, OnMessageReceived_PresetSetupClosed);
			Messenger.Default.Register<BankSetupWindowClosedMessage>(this, OnMessageReceived_BankSetupClosed);
			Messenger.Default.Register<KeyPressedMessage>(this, OnMessageReceived_KeyPressed);
			Messenger.Default.Register<MIDISetupWindowClosedMessage>(this, OnMessageReceived_MIDISetupClosed);
			Messenger.Default.Register<MIDIPresetChangeRequestReceivedMessage>(this, OnMessageReceived_MIDIPresetChangeRequest);
			Messenger.Default.Register<MIDIBankChangeRequestReceivedMessage>(this, OnMessageReceived_MIDIBankChangeRequest);
			Messenger.Default.Register<EditModeChangedMessage>(this, OnMessageReceived_EditModeChanged);
			Messenger.Default.Register<ApplicationClosingMessage>(this, OnMessageReceived_ApplicationClosing);
			Messenger.Default.Register<ApplicationLoadedMessage>(this, OnMessageReceived_ApplicationLoaded);
			Messenger.Default.Register<MenuSelectMessage>(this, OnMessageReceived_MenuSelect);
			Messenger.Default.Register<MIDIConfig_In_ChangedMessage>(this, OnMessageReceived_MIDIConfig_In_Changed);
			Messenger.Default.Register<MIDIMappingChanged_Presets_Message>(this, OnMessageReceived_MIDIMappingChanged_Presets);
			Messenger.Default.Register<MIDIMappingChanged_Banks_Message>(this, OnMessageReceived_MIDIMappingChanged_Banks);
			Messenger.Default.Register<RegistrationResultsMessage>(this, OnMessageReceived_RegistrationResults);
			Messenger.Default.Register<AppSettingsChangedMessage>(this, OnMessageReceived_AppSettingsChanged);
			Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
		}


		/// <summary>
		/// Fills backing fields directly rather than through the setters, so startup raises no
		/// property changes, saves nothing and sends only BanksChangedMessage and
		/// PresetsChangedMessage.
		/// </summary>
		private void LoadModels()
		{
			this.isInEditMode = false;
			this.editModeLabel = "Setup";
			this.sortByName_Banks = true;
			this.sortByName_Presets = false;
			this.applicationLoaded = false;
			this.presetDisplay = "";
			this.sortInProgress_Preset = false;
			this.sortInProgress_Bank = false;
			IsRegistered = false;

			IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
			AppSettings currentSettings = settingsService.GetAppSettings();
			this._ignoreMIDIBankChange = currentSettings.IgnoreMIDIBankChange;

			ApplicationPreferencesService applicationPreferencesService = new ApplicationPreferencesService();
			applicationPreferences = applicationPreferencesService.GetApplicationPreferences();

			this.banks = this.bankService.GetBanks();
			// A second fetch gives the queue its own list; it is then put in BankNumber order for
			// keyboard stepping.
			this.banksQueue = this.bankService.GetBanks();
			banksQueue = new ObservableCollection<Bank>(banksQueue.OrderBy(x => x.BankNumber).ToList());
			this.sortByName_Banks = currentSettings.LastUsed_SortByName_Bank;

			// The display order follows the saved sort choice: by CustomName when true, by
			// BankNumber otherwise.
			if (currentSettings.LastUsed_SortByName_Bank)
			{
				this.banks = new ObservableCollection<Bank>(this.Banks.OrderBy(x => x.CustomName).ToList());
			}
			else
			{
				this.banks = new ObservableCollection<Bank>(this.Banks.OrderBy(x => x.BankNumber).ToList());
			}

			if (this.Banks != null && this.Banks.Count > 0 && this.SelectedBank == null)
			{
				// Defaults to the first displayed bank; the loop then replaces it with the saved
				// bank when one matches.
				this.selectedBank = this.Banks[0];
				if (currentSettings != null)
				{	
					// The loop does not stop at a match, so if two banks shared an ID the later
					// one would win; if none matches, index 0 stays selected.
					for (int i = 0; i < banks.Count; i++)
					{
						if (currentSettings.LastUsed_SelectedBank == this.Banks[i].ID)
						{
							this.selectedBank = Banks[i];
						}
					}
				}


			}
			BanksChangedMessage message = new BanksChangedMessage(banks.Count);
			Messenger.Default.Send<BanksChangedMessage>(message);
			// Needs selectedBank to be set already, since the presets are loaded for that bank.
			this.LoadModels_Presets();
		}
		
		/// <summary>
		/// Loads the presets of the selected bank, restores the saved preset and loads the bank's
		/// MIDI program map; it does nothing while no bank is selected.
		/// </summary>
		private void LoadModels_Presets()
		{
			if (this.SelectedBank != null)
			{
				IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
				AppSettings currentSettings = settingsService.GetAppSettings();
				this.presets = this.presetService.GetPresets(this.SelectedBank.ID,true);
				this.presetsQueue = this.presetService.GetPresets(this.SelectedBank.ID,false);
				presetsQueue = new ObservableCollection<Preset>(presetsQueue.OrderBy(x => x.PresetNumber).ToList());

				// SortByName_Presets still holds the false set in LoadModels here, so this sort is
				// by PresetNumber; RefreshPresets below re-sorts by the saved choice.
				if (this.SortByName_Presets)
				{
					this.presets = new ObservableCollection<Preset>(this.Presets.OrderBy(x => x.CustomName).ToList());
				}
				else
				{
					this.presets = new ObservableCollection<Preset>(this.Presets.OrderBy(x => x.PresetNumber).ToList());
				}

				if (this.Presets != null)
				{
					if (this.Presets.Count > 0)
					{
						// As with banks, the first preset is the fallback and the last preset
						// whose ID equals the saved one wins.
						this.selectedPreset = this.Presets[0];
						if (currentSettings != null)
						{
							for (int i = 0; i < Presets.Count; i++)
							{
								if (currentSettings.LastUsed_SelectedPreset == Presets[i].ID)
								{
									this.selectedPreset = Presets[i];
								}
							}
						}
						this.presetMap = this.midiService.GetMIDIMap_Presets(this.SelectedBank.ID);
					}
				}
				else
				{
					this.selectedPreset = null;
					this.presetMap = this.midiService.GetMIDIMap_Presets(0);
				}
				// Passing the restored preset makes RefreshPresets reload the list in the saved
				// sort order and reselect it by ID through the public setters.
				this.RefreshPresets(this.selectedPreset);
				PresetsChangedMessage message = new PresetsChangedMessage(this.Presets.Count);
				Messenger.Default.Send<PresetsChangedMessage>(message);
			}
		}

		/// <summary>
		/// Reloads the bank list and reselects the previous bank and preset by ID, since the
		/// reloaded objects may not be the ones held before.
		/// </summary>
		private void RefreshModels()
		{
			// Both selections are captured first because setting SelectedBank to a different bank
			// clears SelectedPreset through OnSelectedBankChanged.
			Bank placeholderForSelectedBank = this.SelectedBank;
			Preset placeholderForSelectedPreset = this.SelectedPreset;
			// The new list is in the order the bank service returns; no sort is applied here. The
			// keyboard queue is rebuilt from it in BankNumber order, so added banks can be reached
			// and deleted ones are dropped.
			this.Banks = this.bankService.GetBanks();
			this.banksQueue = new ObservableCollection<Bank>(this.Banks.OrderBy(x => x.BankNumber).ToList());
			if (this.Banks != null && placeholderForSelectedBank != null)
			{
				// If no reloaded bank has the old ID, SelectedBank keeps the old object.
				for (int i = 0; i < this.Banks.Count; i++)
				{
					if (this.Banks[i].ID == placeholderForSelectedBank.ID)
					{
						this.SelectedBank = this.Banks[i];
					}

				}
			}
			else
			{
				this.SelectedBank = null;
				this.SelectedPreset = null;
				return; //no list, no point in continuing...
			}
			this.RefreshPresets(placeholderForSelectedPreset);
		}

		/// <summary>
		/// Reloads the selected bank's presets, sorts them by the saved choice and reselects the
		/// given preset by ID; with no bank or no preset to keep, the selection is cleared and the
		/// map for ID 0 is loaded.
		/// </summary>
		private void RefreshPresets(Preset Placeholder_Preset)
		{
			if (this.SelectedBank == null)
			{
				this.SelectedPreset = null;
				this.presetMap = midiService.GetMIDIMap_Presets(0);
				return;
			}
			this.Presets = this.presetService.GetPresets(this.SelectedBank.ID,false);
			IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
			AppSettings currentSettings = settingsService.GetAppSettings();
			if (currentSettings.LastUsed_SortByName_Preset)
			{
				this.Presets = new ObservableCollection<Preset>(this.Presets.OrderBy(x => x.CustomName).ToList());
			}
			else
			{
				this.Presets = new ObservableCollection<Preset>(this.Presets.OrderBy(x => x.PresetNumber).ToList());
			}
			this.presetsQueue = new ObservableCollection<Preset>(this.Presets.OrderBy(x => x.PresetNumber).ToList());
			// Keeps the property in step with the saved setting after the list has been re-sorted.
			this.SortByName_Presets = currentSettings.LastUsed_SortByName_Preset;
			if (this.Presets != null && Placeholder_Preset != null)
			{
				for (int i = 0; i < this.Presets.Count; i++)
				{
					if (this.Presets[i].ID == Placeholder_Preset.ID)
					{
						this.SelectedPreset = this.Presets[i];
						// The MIDI map is loaded only when the preset is found; otherwise the
						// previous map and selection stay.
						this.presetMap = midiService.GetMIDIMap_Presets(this.SelectedBank.ID);
					}
				}
			}
			else
			{
				this.SelectedPreset = null;
				this.presetMap = midiService.GetMIDIMap_Presets(0);
			}
		}
		#endregion


		#region select bank or preset
		/// <summary>
		/// Runs after a bank change: a null bank yields an empty list rather than null, and the
		/// queue is rebuilt in PresetNumber order so stepping follows preset numbers.
		/// </summary>
		private void OnSelectedBankChanged()
		{
			if (this.SelectedBank != null)
			{
				this.Presets = this.presetService.GetPresets(this.SelectedBank.ID,false);
				this.presetMap = midiService.GetMIDIMap_Presets(this.SelectedBank.ID);
			}
			else
			{
				this.Presets = new ObservableCollection<Preset>();
				this.presetMap = midiService.GetMIDIMap_Presets(0);
			}
			if (this.Presets != null)
			{
				this.presetsQueue = new ObservableCollection<Preset>(this.Presets.OrderBy(x => x.PresetNumber).ToList());
			}
			// The new bank's list does not contain the old preset, so the selection is cleared and
			// the user or a key press picks again.
			this.SelectedPreset = null;
		}
		#endregion


		#region edit mode
		/// <summary>
		/// The label names the mode the button switches to: "Play" while editing, "Setup"
		/// otherwise.
		/// </summary>
		private void ToggleEditMode()
		{
			this.IsInEditMode = !this.IsInEditMode;
			this.EditModeLabel = "Setup";
			if (this.IsInEditMode)
			{
				this.EditModeLabel = "Play";
			}
			// This instance also receives the message, but OnMessageReceived_EditModeChanged sees
			// the value already matches and changes nothing.
			EditModeChangedMessage message = new EditModeChangedMessage(this.IsInEditMode);
			Messenger.Default.Send<EditModeChangedMessage>(message);
		}
		#endregion


		#region bank setup
		private bool CanShowBankSetupView()
		{
			if (this.SelectedBank == null)
				return false;
			return true;
		}

		private void ShowBankSetupView()
		{
			OpenWindowDialogMessage message = new OpenWindowDialogMessage("BanksWindow", -1, 0);
			Messenger.Default.Send<OpenWindowDialogMessage>(message);
		}

		/// <summary>
		/// Maps a menu command name to the window to open; a null command is ignored and unknown
		/// names do nothing.
		/// </summary>
		private void OnMessageReceived_MenuSelect(MenuSelectMessage obj)
		{
			if (obj.MenuCommand == null)
				return;
			
			if (obj.MenuCommand == "BankSetupWindow")
			{
				// New banks are refused once the list holds 16384 entries; the message box is
				// shown instead of opening the window.
				if (Banks.Count >= 16384)
				{
					MessageBox.Show("You have reached the maximum number of Banks.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					OpenWindowDialogMessage message = new OpenWindowDialogMessage(obj.MenuCommand, -1, 0);
					Messenger.Default.Send<OpenWindowDialogMessage>(message);
				}
			}



			if (obj.MenuCommand == "BanksWindow")
			{
				OpenWindowDialogMessage message = new OpenWindowDialogMessage(obj.MenuCommand, -1, 0);
				Messenger.Default.Send<OpenWindowDialogMessage>(message);
				return;
			}

			// Both preset windows open on the selected bank, so without one only an error box is
			// shown, as ShowPresetSetupView does.
			if ((obj.MenuCommand == "PresetSetupWindow" || obj.MenuCommand == "PresetsWindow") && this.SelectedBank == null)
			{
				MessageBox.Show("No 'Bank' selected.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			if (obj.MenuCommand == "PresetSetupWindow")
			{
				// The selected bank's ID is passed so the window opens on that bank's presets.
				OpenWindowDialogMessage message = new OpenWindowDialogMessage(obj.MenuCommand, -1, this.SelectedBank.ID);
				Messenger.Default.Send<OpenWindowDialogMessage>(message);
				return;
			}

			if (obj.MenuCommand == "PresetsWindow")
			{
				OpenWindowDialogMessage message = new OpenWindowDialogMessage(obj.MenuCommand, -1, this.SelectedBank.ID);
				Messenger.Default.Send<OpenWindowDialogMessage>(message);
				return;
			}

			if (obj.MenuCommand == "SampleButtonSetupWindow")
			{
				if (this.SelectedPreset == null)
				{
					MessageBox.Show("No 'Preset' selected.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					// The selected preset's ID is passed; without a selected preset only an error
					// box is shown.
					OpenWindowDialogMessage message = new OpenWindowDialogMessage("SampleButtonSetupWindow", null, this.SelectedPreset.ID);
					Messenger.Default.Send<OpenWindowDialogMessage>(message);
				}
				return;
			}

			if (obj.MenuCommand == "MIDISetupWindow")
			{
				this.ShowMIDISetupView();
				return;
			}
			
			if (obj.MenuCommand == "EditBankWindow")
			{
				this.ShowBankSetupView();
				return;
			}

			if (obj.MenuCommand == "EditPresetWindow")
			{
				this.ShowPresetSetupView();
				return;
			}
		}

		/// <summary>
		/// Reloads banks and presets only when the closed window asks for it, then always tells the
		/// dialog host to close that window.
		/// </summary>
		private void OnMessageReceived_BankSetupClosed(BankSetupWindowClosedMessage obj)
		{
			if (obj.Refresh)
			{
				this.RefreshModels();
			}

			CloseWindowDialogMessage message = new CloseWindowDialogMessage("BankSetupWindow");
			Messenger.Default.Send<CloseWindowDialogMessage>(message);
		}
		#endregion


		#region pad map
		/// <summary>
		/// A bank change is applied only when the setting allows it and the channel matches the
		/// configured input channel; the bank whose MIDIValue equals the request is selected.
		/// </summary>
		private void OnMessageReceived_MIDIBankChangeRequest(MIDIBankChangeRequestReceivedMessage obj)
		{
			if (this._ignoreMIDIBankChange)
				return;

			if (obj.Channel != this.MIDIConfig_In.Channel)
				return;

			foreach(Bank b in this.Banks)
			{
				if (b.MIDIValue == obj.Bank)
				{
					this.SelectedBank = b;
					return;
				}
			}	
			// No bank matches the requested value, so the selection is cleared, which also empties
			// the preset list.
			this.SelectedBank = null;
		}
		/// <summary>
		/// The program number is translated through presetMap: program 3 with presetMap[3] = 42
		/// selects the displayed preset whose ID is 42; if none has that ID the selection is
		/// cleared.
		/// </summary>
		private void OnMessageReceived_MIDIPresetChangeRequest(MIDIPresetChangeRequestReceivedMessage obj)
		{
			if (obj.Channel != this.MIDIConfig_In.Channel)
				return;

			foreach (Preset p in this.Presets)
			{
				if (p.ID == this.presetMap[obj.Preset])
				{
					this.SelectedPreset = p;
					return;
				}
			}
			this.SelectedPreset = null;
		}
		#endregion


		#region preset setup
		/// <summary>
		/// Enables the preset setup command only when both a bank and a preset are selected.
		/// </summary>
		private bool CanShowPresetSetupView()
		{
			if (this.SelectedBank == null)
				return false;
			if (this.SelectedPreset == null)
				return false;
			return true;
		}

		private void ShowPresetSetupView()
		{
			if (this.SelectedBank == null)
			{
				MessageBox.Show("No 'Bank' selected.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else
			{
				OpenWindowDialogMessage message = new OpenWindowDialogMessage("PresetsWindow", -1, this.SelectedBank.ID);
				Messenger.Default.Send<OpenWindowDialogMessage>(message);
			}
		}
		#endregion


		#region sort headers
		/// <summary>
		/// Re-sorts the displayed banks by "Name" (CustomName) or, for any other value, by
		/// BankNumber, and persists that choice through SortByName_Banks.
		/// </summary>
		private void OnCommandReceived_BankSort(object sortBy)
		{
			// Both flags are raised because replacing the list lets the bound view drop or change
			// the selection; the setters then skip saving, reloading presets and broadcasting
			// until both selections are put back.
			this.sortInProgress_Bank = true;
			this.sortInProgress_Preset = true;
			Bank placeholderForSelectedBank = this.SelectedBank;
			Preset placeholderForSelectedPreset = this.SelectedPreset;
			// sortBy is cast to string, so the command parameter must be a string or null.
			if ((string)sortBy == "Name")
			{
				this.SortByName_Banks = true;
				this.Banks = new ObservableCollection<Bank>(this.Banks.OrderBy(x => x.CustomName).ToList());
			}
			else
			{
				this.SortByName_Banks = false;
				this.Banks = new ObservableCollection<Bank>(this.Banks.OrderBy(x => x.BankNumber).ToList());
			}
			this.SelectedBank = placeholderForSelectedBank;
			this.SelectedPreset = placeholderForSelectedPreset;
			this.sortInProgress_Bank = false;
			this.sortInProgress_Preset = false;
		}

		/// <summary>
		/// Same pattern as the bank sort, limited to presets; the bank selection is not touched.
		/// </summary>
		private void OnCommandReceived_PresetSort(object sortBy)
		{
			this.sortInProgress_Preset = true;
			Preset placeholderForSelectedPreset = this.SelectedPreset;
			if ((string)sortBy == "Name")
			{
				this.SortByName_Presets = true;
				this.Presets = new ObservableCollection<Preset>(this.Presets.OrderBy(x => x.CustomName).ToList());
			}
			else
			{
				this.SortByName_Presets = false;
				this.Presets = new ObservableCollection<Preset>(this.Presets.OrderBy(x => x.PresetNumber).ToList());
			}
			this.SelectedPreset = placeholderForSelectedPreset;
			this.sortInProgress_Preset = false;
		}
		#endregion


		#region registration
		/// <summary>
		/// Reloads banks and presets only when the registration state actually changes, so repeated
		/// identical results cause no reload.
		/// </summary>
		private void OnMessageReceived_RegistrationResults(RegistrationResultsMessage obj)
		{
			if (obj.IsRegistered != IsRegistered)
			{
				IsRegistered = obj.IsRegistered;
				this.RefreshModels();
			}
				
		}
		#endregion


		#region preset setup
		/// <summary>
		/// Reloads only the presets, keeping the current bank, and reselects the current preset by
		/// ID.
		/// </summary>
		private void OnMessageReceived_PresetSetupClosed(PresetSetupWindowClosedMessage obj)
		{
			if (obj.Refresh)
			{
				this.RefreshPresets(this.SelectedPreset);
			}

			CloseWindowDialogMessage message = new CloseWindowDialogMessage("PresetSetupWindow");
			Messenger.Default.Send<CloseWindowDialogMessage>(message);
		}
		#endregion


		#region edit mode
		private void OnMessageReceived_EditModeChanged(EditModeChangedMessage obj)
		{
			if (this.IsInEditMode != obj.IsInEditMode)
				this.IsInEditMode = obj.IsInEditMode;
		}
		#endregion


		#region MIDI setup

		/// <summary>
		/// Sends -1 for a bank or preset that is not selected.
		/// </summary>
		private void ShowMIDISetupView()
		{
			long selectedPresetID = -1;
			long selectedBankID = -1;
			if (this.SelectedBank != null)
			{
				selectedBankID = this.SelectedBank.ID;
			}
			if (this.SelectedPreset != null)
			{
				selectedPresetID = this.SelectedPreset.ID;
			}
			OpenWindowDialogMessage message = new OpenWindowDialogMessage("MIDISetupWindow", selectedPresetID, selectedBankID);
			Messenger.Default.Send<OpenWindowDialogMessage>(message);
		}

		/// <summary>
		/// Reloads banks and presets when asked, then has the dialog host close the MIDI setup
		/// window.
		/// </summary>
		private void OnMessageReceived_MIDISetupClosed(MIDISetupWindowClosedMessage obj)
		{
			if (obj.Refresh)
			{
				this.RefreshModels();
			}

			CloseWindowDialogMessage message = new CloseWindowDialogMessage("MIDISetupWindow");
			Messenger.Default.Send<CloseWindowDialogMessage>(message);
		}
	#endregion


		#region MIDI monitor
	/// <summary>
	/// Both ID arguments are -1 since the monitor does not depend on the selection.
	/// </summary>
	private void OnCommandReceived_ShowMIDIMonitorWindow()
		{
			OpenWindowDialogMessage message = new OpenWindowDialogMessage("MIDIMonitorWindow", -1,-1);
			Messenger.Default.Send<OpenWindowDialogMessage>(message);
		}
	#endregion


		#region sample button
	private void ShowSampleButtonSetupView(object tag)
		{
			if (this.SelectedPreset != null)
			{
				OpenWindowDialogMessage message = new OpenWindowDialogMessage("SampleButtonSetupWindow", null, this.SelectedPreset.ID);
				Messenger.Default.Send<OpenWindowDialogMessage>(message);
			}
			else
			{
				MessageBox.Show("No 'Preset' selected.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		#endregion


		#region system
		/// <summary>
		/// Once this is true, later selection changes are saved to the app settings as last used.
		/// </summary>
		private void OnMessageReceived_ApplicationLoaded(ApplicationLoadedMessage obj)
		{
			this.applicationLoaded = obj.Loaded;
		}

		/// <summary>
		/// The setters only call SetAppSettings during the session; this is the one place
		/// SaveAppSettings is called, and only when closing is pending.
		/// </summary>
		private void OnMessageReceived_ApplicationClosing(ApplicationClosingMessage obj)
		{
			if (obj.ClosePending)
			{
				IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
				AppSettings currentSettings = settingsService.GetAppSettings();
				settingsService.SaveAppSettings(currentSettings);
			}
		}

		/// <summary>
		/// Replaces the config whose Channel the MIDI handlers filter on.
		/// </summary>
		private void OnMessageReceived_MIDIConfig_In_Changed(MIDIConfig_In_ChangedMessage obj)
		{
			MIDIConfig_In = obj.MIDIConfig_In;
		}

		private void OnMessageReceived_MIDIMappingChanged_Banks(MIDIMappingChanged_Banks_Message obj)
		{
		}

		/// <summary>
		/// Replaces the whole program-to-preset map used by
		/// OnMessageReceived_MIDIPresetChangeRequest.
		/// </summary>
		private void OnMessageReceived_MIDIMappingChanged_Presets(MIDIMappingChanged_Presets_Message obj)
		{
			this.presetMap = obj.MIDIMap;
		}
		private void OnMessageReceived_AppSettingsChanged(AppSettingsChangedMessage obj)
		{
			this._ignoreMIDIBankChange = obj.AppSettings.IgnoreMIDIBankChange;
		}
		#endregion


		#region pc keyboard commands
		/// <summary>
		/// Steps the selection by configured keys, wrapping at both ends of the number-ordered
		/// queues; the bank keys and the preset keys are tested separately, so one key can match in
		/// both groups.
		/// </summary>
		private void OnMessageReceived_KeyPressed(KeyPressedMessage obj)
		{
			if (applicationPreferences.BankInc == obj.Key)
			{
				if (this.SelectedBank == null)
					return;
				// The current bank is found in the queue by ID; with queue A, B, C and C selected,
				// the increment key wraps to A.
				for (int i = 0; i < banksQueue.Count; i++)
				{
					if (banksQueue[i].ID == this.SelectedBank.ID)
					{

						if (i + 1 < banksQueue.Count)
						{
							// The queue holds separately loaded objects, so the displayed bank
							// with the same ID is selected to keep it matching the bound list.
							this.SelectedBank = this.Banks.FirstOrDefault(p => p.ID == banksQueue[i + 1].ID);
						}
						else
						{
							this.SelectedBank = this.Banks.FirstOrDefault(p => p.ID == banksQueue[0].ID);
						}
						// By now the bank setter has rebuilt presetsQueue for the new bank, so
						// this selects that bank's lowest-numbered preset.
						if (presetsQueue.Count > 0)
						{
							this.SelectedPreset = this.Presets.FirstOrDefault(p => p.ID == presetsQueue[0].ID);
						}
						break;
					}

				}
			}
			else if (applicationPreferences.BankDec == obj.Key)
			{
				if (this.SelectedBank == null)
					return;
				for (int i = 0; i < banksQueue.Count; i++)
				{
					if (banksQueue[i].ID == this.SelectedBank.ID)
					{

						if (i > 0)
						{
							this.SelectedBank = this.Banks.FirstOrDefault(p => p.ID == banksQueue[i - 1].ID);
						}
						else
						{
							// Decrementing from the first bank wraps to the last one in BankNumber
							// order.
							this.SelectedBank = this.Banks.FirstOrDefault(p => p.ID == banksQueue[banksQueue.Count - 1].ID);
						}
						if (presetsQueue.Count > 0)
						{
							this.SelectedPreset = this.Presets.FirstOrDefault(p => p.ID == presetsQueue[0].ID);
						}
						break;
					}

				}
			}
			
			if (applicationPreferences.PresetInc == obj.Key)
			{
				if (this.SelectedPreset == null)
					return;
				for (int i = 0; i < presetsQueue.Count; i++)
				{
					if (presetsQueue[i].ID == this.SelectedPreset.ID)
					{

						// Past the last preset the selection wraps back to the lowest-numbered
						// one.
						if (i + 1 < presetsQueue.Count)
						{
							this.SelectedPreset = this.Presets.FirstOrDefault(p => p.ID == presetsQueue[i + 1].ID);
						}
						else
						{
							this.SelectedPreset = this.Presets.FirstOrDefault(p => p.ID == presetsQueue[0].ID);
						}

						break;
					}

				}
			}
			else if (applicationPreferences.PresetDec == obj.Key)
			{

				if (this.SelectedPreset == null)
					return;
				for (int i = 0; i < presetsQueue.Count; i++)
				{
					if (presetsQueue[i].ID == this.SelectedPreset.ID)
					{

						if (i > 0)
						{

							this.SelectedPreset = this.Presets.FirstOrDefault(p => p.ID == presetsQueue[i - 1].ID);
						}
						else
						{
							// Decrementing from the first preset wraps to the highest-numbered
							// one.
							this.SelectedPreset = this.Presets.FirstOrDefault(p => p.ID == presetsQueue[presetsQueue.Count - 1].ID);
						}

						break;
					}
				}
			}

		}

		#endregion


		#region cleanup
		/// <summary>
		/// When the application setup window closes, the hot keys are read again. When the main
		/// window closes, it runs the base Cleanup, drops the services and removes every
		/// registration made in LoadServices, so no further messages reach this instance.
		/// </summary>
		private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
		{
			if (obj.WindowName == "ApplicationSetupWindow")
			{
				applicationPreferences = new ApplicationPreferencesService().GetApplicationPreferences();
			}
			if (obj.WindowName == "MainWindow")
			{
				this.Cleanup();
				this.dialogService = null;
				this.midiService = null;
				this.MIDIConfig_In = null;
				this.presetService = null;
				this.bankService = null;
				Messenger.Default.Unregister<PresetSetupWindowClosedMessage>(this, OnMessageReceived_PresetSetupClosed);
				Messenger.Default.Unregister<BankSetupWindowClosedMessage>(this, OnMessageReceived_BankSetupClosed);
				Messenger.Default.Unregister<KeyPressedMessage>(this, OnMessageReceived_KeyPressed);
				Messenger.Default.Unregister<MIDISetupWindowClosedMessage>(this, OnMessageReceived_MIDISetupClosed);
				Messenger.Default.Unregister<MIDIPresetChangeRequestReceivedMessage>(this, OnMessageReceived_MIDIPresetChangeRequest);
				Messenger.Default.Unregister<MIDIBankChangeRequestReceivedMessage>(this, OnMessageReceived_MIDIBankChangeRequest);
				Messenger.Default.Unregister<EditModeChangedMessage>(this, OnMessageReceived_EditModeChanged);
				Messenger.Default.Unregister<ApplicationClosingMessage>(this, OnMessageReceived_ApplicationClosing);
				Messenger.Default.Unregister<ApplicationLoadedMessage>(this, OnMessageReceived_ApplicationLoaded);
				Messenger.Default.Unregister<MenuSelectMessage>(this, OnMessageReceived_MenuSelect);
				Messenger.Default.Unregister<MIDIConfig_In_ChangedMessage>(this, OnMessageReceived_MIDIConfig_In_Changed);
				Messenger.Default.Unregister<MIDIMappingChanged_Presets_Message>(this, OnMessageReceived_MIDIMappingChanged_Presets);
				Messenger.Default.Unregister<MIDIMappingChanged_Banks_Message>(this, OnMessageReceived_MIDIMappingChanged_Banks);
				Messenger.Default.Unregister<RegistrationResultsMessage>(this, OnMessageReceived_RegistrationResults);
				Messenger.Default.Unregister<AppSettingsChangedMessage>(this, OnMessageReceived_AppSettingsChanged);
				Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
			}

		}
		# endregion


		#region IDisposable implementation

		#region IDisposable Support
		private bool disposedValue = false;
		/// <summary>
		/// Only marks the instance as disposed; services and messenger registrations are released
		/// in OnMessageReceived_Cleanup, not here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				disposedValue = true;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#endregion
	}
}
