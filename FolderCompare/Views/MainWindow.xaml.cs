using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using FolderCompare.Infrastructure;
using FolderCompare.ViewModels;

namespace FolderCompare.Views;

/// <summary>
/// Main application window. Owns all keyboard-shortcut dispatch and opens child dialogs.
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>Initialises the window and subscribes to toolbar events.</summary>
    public MainWindow()
    {
        InitializeComponent();
        // PreviewKeyDown tunnels from the window down, so these shortcuts run before the focused
        // control sees the key. A handled key never reaches that control.
        PreviewKeyDown += MainWindow_PreviewKeyDown;
        MainToolbar.HelpRequested      += (_, _) => OpenHelpWindow();
        MainToolbar.SettingsRequested  += (_, _) => OpenSettingsWindow();
        MainToolbar.ThemeToggleRequested += (_, _) => ToggleTheme();
        // Sets the label once from the theme at startup. ToggleTheme keeps it in step afterwards.
        MainToolbar.SetThemeLabel(ThemeManager.Current == AppTheme.Dark);
    }

    private void ToggleTheme()
    {
        ThemeManager.Toggle();
        MainToolbar.SetThemeLabel(ThemeManager.Current == AppTheme.Dark);
    }

    private void OpenSettingsWindow()
    {
        if (DataContext is not MainViewModel vm) return;
        var win = new SettingsWindow(vm.Exclusions) { Owner = this };
        // Exclusions change only when the dialog returns true and produced a Result. Cancelling,
        // or a null Result, leaves the current exclusions in place.
        if (win.ShowDialog() == true && win.Result is not null)
            vm.ApplyExclusions(win.Result);
    }

    private void OpenHelpWindow()
    {
        var win = new HelpWindow { Owner = this };
        win.ShowDialog();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        e.Handled = true;
    }

    /// <summary>
    /// Central keyboard-shortcut dispatcher. Alt-based keys are read from SystemKey.
    /// Modifier checks use exact match (all-false-others) to prevent false triggers.
    /// </summary>
    private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Without a MainViewModel, no shortcut is handled and every key passes through.
        if (DataContext is not MainViewModel vm) return;

        // HasFlag only tests membership. Each rule below adds negations so that it requires an
        // exact set of modifiers.
        bool alt  = Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
        bool ctrl = Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
        bool shift = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

        // Exact-match: no modifiers at all.
        bool plain = Keyboard.Modifiers == ModifierKeys.None;

        // While Alt is held, WPF reports Key.System and puts the real key in SystemKey. Without
        // this, the Alt+letter toggles would never match.
        var key = e.Key == Key.System ? e.SystemKey : e.Key;

        // In a text box a Shift+letter or Shift+digit is a typed character, not a shortcut.
        if (shift && e.OriginalSource is TextBox && key is not (Key.Left or Key.Right)) return;

        // ── Enter : Compare, Shift+1 / Shift+2 : Browse, Escape : Cancel ───────────
        if (plain && key == Key.Enter)  { if (vm.CompareCommand.CanExecute(null)) vm.CompareCommand.Execute(null); e.Handled = true; return; }
        if (shift && !alt && !ctrl && key == Key.D1) { vm.FolderPanelViewModel.BrowseFolder1Command.Execute(null); e.Handled = true; return; }
        if (shift && !alt && !ctrl && key == Key.D2) { vm.FolderPanelViewModel.BrowseFolder2Command.Execute(null); e.Handled = true; return; }
        if (plain && key == Key.Escape)  { if (vm.CancelCommand.CanExecute(null)) vm.CancelCommand.Execute(null); e.Handled = true; return; }

        // ── Alt+<key> (no Ctrl/Shift) : comparison option toggles ─────────────────
        if (alt && !ctrl && !shift)
        {
            // Alt keys not listed here fall through and stay unhandled.
            switch (key)
            {
                case Key.S:      // Alt+S : Toggle File Size
                    vm.CompareFileSize    = !vm.CompareFileSize;    e.Handled = true; return;
                case Key.D:      // Alt+D : Toggle File Date
                    vm.CompareFileDate    = !vm.CompareFileDate;    e.Handled = true; return;
                case Key.V:      // Alt+V : Toggle File Version
                    vm.CompareFileVersion = !vm.CompareFileVersion; e.Handled = true; return;
                case Key.C:      // Alt+C : Toggle File Content
                    vm.CompareFileContent = !vm.CompareFileContent; e.Handled = true; return;
                case Key.R:      // Alt+R : Toggle Subfolder Size
                    vm.CompareFolderSize  = !vm.CompareFolderSize;  e.Handled = true; return;
                case Key.A:      // Alt+A : Toggle Subfolder Date
                    vm.CompareFolderDate  = !vm.CompareFolderDate;  e.Handled = true; return;
            }
        }

        // ── Shift+<key> (no Alt/Ctrl) — filter quick-keys ──────────────────────────
        if (shift && !alt && !ctrl)
        {
            // Shift+A and Alt+A are distinct shortcuts only because of the exact modifier match.
            // Both Shift+D and Shift+M run ShowDiffCommand.
            switch (key)
            {
                case Key.A:         // Shift+A : Filter All
                    vm.GridViewModel.ShowAllCommand.Execute(null);
                    e.Handled = true; return;
                case Key.S:         // Shift+S : Filter same files
                    vm.GridViewModel.ShowSameCommand.Execute(null);
                    e.Handled = true; return;
                case Key.D:         // Shift+D : Filter different files
                    vm.GridViewModel.ShowDiffCommand.Execute(null);
                    e.Handled = true; return;
                case Key.M:         // Shift+M : Filter different files (alt binding)
                    vm.GridViewModel.ShowDiffCommand.Execute(null);
                    e.Handled = true; return;
            }
        }

        // ── Shift+<key> (no Alt/Ctrl) : Search navigation ───────────────────────────
        if (shift && !alt && !ctrl)
        {
            // This block has the same modifier condition as the filter block. Keys must stay
            // distinct across all Shift blocks, because the first match returns.
            switch (key)
            {
                case Key.Left:  // Shift+Left : Previous match
                    vm.GridViewModel.PrevSearchCommand.Execute(null);
                    e.Handled = true; return;
                case Key.Right: // Shift+Right : Next match
                    vm.GridViewModel.NextSearchCommand.Execute(null);
                    e.Handled = true; return;
            }
        }

        // ── Ctrl+F : Search box ───────────────────────────────────────────────────
        if (ctrl && !alt && !shift && key == Key.F)
        {
            MainToolbar.FocusSearchBox();
            e.Handled = true; return;
        }

        // ── Shift+E : Export ──────────────────────────────────────────────────────
        if (shift && !alt && !ctrl && key == Key.E)
        {
            vm.ExportCommand.Execute(null);
            e.Handled = true; return;
        }

        // ── Shift+C : Clear All ───────────────────────────────────────────────────
        if (shift && !alt && !ctrl && key == Key.C)
        {
            // Shift+C differs from Alt+C, the content toggle, only by its modifier.
            vm.ClearAllCommand.Execute(null);
            e.Handled = true; return;
        }

        // ── F1 : Help ─────────────────────────────────────────────────────────────
        if (plain && key == Key.F1)  { OpenHelpWindow();   e.Handled = true; return; }
    }
}
