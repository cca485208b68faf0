/*
 * Shows a recipe's directions in a maximised reading window that can be driven by the keyboard.
 * The window scrolls four lines at a time, swaps between a dark and a light skin, and reads the
 * directions aloud one sentence at a time. The recipe constructor splits the directions at full
 * stops into the sentences array. SpeechIngredientPosition indexes that array: CanSpeek enables
 * next, previous and repeat only when the move stays in range, and Speek then moves the index and
 * speaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Speech.Synthesis;
using Galrador.UI;
using Galrador.WPF;

namespace PelteDex
{
	/// <summary>
	/// Interaction logic for WinStickyFingers.xaml
	/// </summary>
	public partial class WinStickyFingers : Window
	{
		/// <summary>
		/// The directions TextBlock binds to this property's Directions.
		/// </summary>
		public static readonly DependencyProperty SelectedRecipeProperty = DependencyProperty.Register("SelectedRecipe", typeof(ObservableRecipe), typeof(WinStickyFingers));
		/// <summary>
		/// The zero-based index of the sentence spoken last, starting at 0.
		/// </summary>
		public static readonly DependencyProperty SpeechIngredientPositionProperty = DependencyProperty.Register("SpeechIngredientPosition", typeof(int), typeof(WinStickyFingers), new PropertyMetadata(0));

		public ObservableRecipe SelectedRecipe
		{
			get
			{
				return (ObservableRecipe)GetValue(SelectedRecipeProperty);
			}

			set
			{
				SetValue(SelectedRecipeProperty, value);
			}
		}

		public int SpeechIngredientPosition
		{
			get
			{
				// GetValue returns object, so it is converted to int here.
				return System.Convert.ToInt32(GetValue(SpeechIngredientPositionProperty));
			}

			set
			{
				SetValue(SpeechIngredientPositionProperty, value);
			}
		}

		/// <summary>
		/// Records which skin is active so that InvertColors can toggle it.
		/// </summary>
		private Themes theme;
		/// <summary>
		/// Stays empty when the parameterless constructor is used, which disables every speech
		/// command.
		/// </summary>
		private readonly string[] sentences;
		private SpeechSynthesizer speaker;

		public WinStickyFingers()
		{
			InitializeComponent();
			// Space scrolls down and Enter scrolls up, on top of the arrow keys handled in
			// Window_KeyDown.
			InputBindings.Add(new KeyBinding(NavigationCommands.NextPage, Key.Space, ModifierKeys.None));
			InputBindings.Add(new KeyBinding(NavigationCommands.PreviousPage, Key.Return, ModifierKeys.None));

			// Initialize speech
			sentences = new string[] {};
			speaker = new SpeechSynthesizer();
			Closed += (closedSender, closedArgs) =>
			{
				speaker.SpeakAsyncCancelAll();
				speaker.Dispose();
			};
			// The rate and volume come from the user's settings.
			speaker.Rate = Properties.Settings.Default.SpeechRate;
			speaker.Volume = Properties.Settings.Default.SpeechVolume;

			try
			{
				var voices = speaker.GetInstalledVoices();

				// Matches the saved voice Id against the installed voices; if nothing matches, the
				// synthesizer keeps its default voice.
				var selectedVoice = (from voice in voices
									 where voice.VoiceInfo.Id == Properties.Settings.Default.SpeechVoice
									 select voice).FirstOrDefault();

				if (selectedVoice != null)
				{
					speaker.SelectVoice(selectedVoice.VoiceInfo.Name);
				}
			}
			catch (Exception e)
			{
				// A voice failure is reported but does not stop the window from opening.
				DialogBox.ShowAlert(this, $"Error loading voice: {e.Message}", Shared.I18nUtils.GetString("Errors", "Error"));
			}
		}

		/// <summary>
		/// Runs the parameterless constructor first, so speech is set up before the recipe is
		/// assigned.
		/// </summary>
		public WinStickyFingers(Shared.IRecipe selectedRecipe) : this()
		{
			// Reuses an ObservableRecipe as is; any other recipe is wrapped.
			SelectedRecipe = selectedRecipe as ObservableRecipe ?? new ObservableRecipe(selectedRecipe);

			// For example, "Boil water. Add pasta." gives "Boil water" and " Add pasta", because
			// the empty piece after the last full stop is dropped.
			sentences = selectedRecipe.Directions.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

			SetTheme(Themes.Charcoal);
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.I:
					NavigationCommands.Zoom.Execute(null, this);
					break;
				case Key.Up:
					NavigationCommands.PreviousPage.Execute(null, this);
					break;
				case Key.Down:
					NavigationCommands.NextPage.Execute(null, this);
					break;
				case Key.PageUp:
					// Page Up reads the next sentence, Page Down the previous one, and Home
					// repeats the current one, matching the shortcut list.
					PelteDexCommands.Speek.Execute(1, this);
					break;
				case Key.PageDown:
					PelteDexCommands.Speek.Execute(-1, this);
					break;
				case Key.Home:
					PelteDexCommands.Speek.Execute(0, this);
					break;
			}
		}

		/// <summary>
		/// Loads the skin dictionary and sets the window's base colours; any other theme value only
		/// updates the field.
		/// </summary>
		private void SetTheme(Themes newTheme)
		{
			theme = newTheme;

			switch (newTheme)
			{
				case Themes.Charcoal:
					ThemeSwitcher.SetCurrentThemeDictionary(this, new Uri("/PelteDex;component/skin/Charcoal.xaml", UriKind.Relative));
					Background = Brushes.Black;
					Foreground = Brushes.White;
					break;
				case Themes.Shared:
					ThemeSwitcher.SetCurrentThemeDictionary(this, new Uri("/PelteDex;component/skin/Shared.xaml", UriKind.Relative));
					Background = Brushes.White;
					Foreground = Brushes.Black;
					break;
			}
		}

		/// <summary>
		/// Any theme other than Charcoal switches back to Charcoal.
		/// </summary>
		private void InvertColors(object sender, ExecutedRoutedEventArgs e)
		{
			if (theme == Themes.Charcoal)
				SetTheme(Themes.Shared);
			else
				SetTheme(Themes.Charcoal);
		}

		private void CanScrollUp(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Each command scrolls four lines.
		/// </summary>
		private void ScrollUp(object sender, ExecutedRoutedEventArgs e)
		{
			for (int i = 0; i < 4; i++)
				scrDirections.LineUp();
		}

		private void CanScrollDown(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void ScrollDown(object sender, ExecutedRoutedEventArgs e)
		{
			for (int i = 0; i < 4; i++)
				scrDirections.LineDown();
		}

		private void CanSpeek(object sender, CanExecuteRoutedEventArgs e)
		{
			// Before the window loads, CanExecute stays at its default of false.
			if (!IsLoaded) return;
			int eParam = System.Convert.ToInt32(e.Parameter);

			switch (eParam)
			{
				case 0:
					e.CanExecute = sentences.Length > 0;
					break;
				case -1: // Previous
					e.CanExecute = (SpeechIngredientPosition > 0);
					break;
				case 1: // Next
					// With 3 sentences at position 2, 2 < 2 fails, so next is disabled at the last
					// sentence.
					e.CanExecute = (SpeechIngredientPosition < (sentences.Length - 1));
					break;
				default:
					e.CanExecute = false;
					break;
			}
		}

		/// <summary>
		/// 1 moves forward, -1 moves back, and any other value repeats the current sentence; the
		/// bounds come from CanSpeek.
		/// </summary>
		private void Speek(object sender, ExecutedRoutedEventArgs e)
		{
			int sp = SpeechIngredientPosition;
			int eParam = System.Convert.ToInt32(e.Parameter);
			string sentence;

			switch (eParam)
			{
				case 1: // Next
					++sp;
					break;
				case -1: // Previous
					--sp;
					break;
			}

			SpeechIngredientPosition = sp;
			// The index is stored before speaking, so the buttons' enabled state follows the new
			// position.
			sentence = sentences[sp];

			// SpeakAsync queues the sentence and returns at once, keeping the window responsive.
			speaker.SpeakAsync(sentence);
		}

		private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
		{
			Close();
		}

		private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
		{
			WPFUtils.OpenHelp("Sticky.Fingers.Mode.html");
		}

		private void ShowShortcuts(object sender, ExecutedRoutedEventArgs e)
		{
			// The first pair acts as the table's header row.
			List<KeyValuePair<string, string>> shortcuts = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>(Shared.I18nUtils.GetString("Strings", "ShortcutKey"), Shared.I18nUtils.GetString("Strings", "Action")),
				new KeyValuePair<string, string>("I", Shared.I18nUtils.GetString("Strings", "InvertColors")),
				new KeyValuePair<string, string>("Up / Enter", Shared.I18nUtils.GetString("Strings", "ScrollUp")),
				new KeyValuePair<string, string>("Down / Spacebar", Shared.I18nUtils.GetString("Strings", "ScrollDown")),
				new KeyValuePair<string, string>("Page Up", Shared.I18nUtils.GetString("Strings", "ReadNextSentence")),
				new KeyValuePair<string, string>("Page Down", Shared.I18nUtils.GetString("Strings", "ReadPreviousSentence")),
				new KeyValuePair<string, string>("Home", Shared.I18nUtils.GetString("Strings", "Read")),
				new KeyValuePair<string, string>("F1", Shared.I18nUtils.GetString("Strings", "OpenHelpFile")),
				new KeyValuePair<string, string>("Alt + F4", Shared.I18nUtils.GetString("Strings", "CloseWindow"))
			};

			FlowDocument shortcutDocument = new FlowDocument();
			shortcutDocument.Blocks.Add(Galrador.WPF.WPFUtils.GenerateFlowTable(shortcuts));
			// Disabled so that the table is only shown and cannot be interacted with.
			shortcutDocument.IsEnabled = false;

			DialogBox.Show(this, shortcutDocument, "Shortcut Keys");
		}
	}
}
