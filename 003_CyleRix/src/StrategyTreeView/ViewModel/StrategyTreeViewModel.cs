/*
 * Holds the commands a strategy tree view binds to, covering search, rename, delete, execute,
 * adding folders or strategies, and favorites, plus the tree's font. Each is a WPF dependency
 * property that starts as null. The class creates no command itself, so a bound control whose
 * command is still null does nothing until the owner sets one. Replacing a command later notifies
 * the binding, and the view picks up the new one.
 */
using System.Windows;
using System.Windows.Input;
using BrideMex.Common;

namespace CyleRix.StrategyTreeView.ViewModel
{
    public class StrategyTreeViewModel : DependencyObject
    {
        /// <summary>
        /// Typed as ICommand rather than RelayCommand, so any command implementation can be
        /// assigned. Controls query its CanExecute to decide whether they are enabled.
        /// </summary>
        public ICommand SearchCommand
        {
            get { return (ICommand)GetValue(SearchCommandProperty); }
            set { SetValue(SearchCommandProperty, value); }
        }

        /// <summary>
        /// The string passed here must equal the wrapper's name; renaming one without the other
        /// breaks XAML bindings. FontInfo avoids this by using nameof.
        /// </summary>
        public static readonly DependencyProperty SearchCommandProperty =
            DependencyProperty.Register("SearchCommand", typeof(ICommand), typeof(StrategyTreeViewModel), new PropertyMetadata(null));

        public ICommand RenameTreeItemCommand
        {
            get { return (ICommand)GetValue(RenameTreeItemCommandProperty); }
            set { SetValue(RenameTreeItemCommandProperty, value); }
        }

        public static readonly DependencyProperty RenameTreeItemCommandProperty =
            DependencyProperty.Register("RenameTreeItemCommand", typeof(ICommand), typeof(StrategyTreeViewModel), new PropertyMetadata(null));

        public ICommand DeleteTreeItemCommand
        {
            get { return (ICommand)GetValue(DeleteTreeItemCommandProperty); }
            set { SetValue(DeleteTreeItemCommandProperty, value); }
        }

        public static readonly DependencyProperty DeleteTreeItemCommandProperty =
            DependencyProperty.Register("DeleteTreeItemCommand", typeof(ICommand), typeof(StrategyTreeViewModel), new PropertyMetadata(null));

        public ICommand ExecuteStrategyCommand
        {
            get { return (ICommand)GetValue(ExecuteStrategyCommandProperty); }
            set { SetValue(ExecuteStrategyCommandProperty, value); }
        }

        public static readonly DependencyProperty ExecuteStrategyCommandProperty =
            DependencyProperty.Register("ExecuteStrategyCommand", typeof(ICommand), typeof(StrategyTreeViewModel), new PropertyMetadata(null));

        public ICommand AddFolderTreeItemCommand
        {
            get { return (ICommand)GetValue(AddFolderTreeItemCommandProperty); }
            set { SetValue(AddFolderTreeItemCommandProperty, value); }
        }

        public static readonly DependencyProperty AddFolderTreeItemCommandProperty =
            DependencyProperty.Register("AddFolderTreeItemCommand", typeof(ICommand), typeof(StrategyTreeViewModel), new PropertyMetadata(null));

        public ICommand AddStrategyTreeItemCommand
        {
            get { return (ICommand)GetValue(AddStrategyTreeItemCommandProperty); }
            set { SetValue(AddStrategyTreeItemCommandProperty, value); }
        }

        public static readonly DependencyProperty AddStrategyTreeItemCommandProperty =
            DependencyProperty.Register("AddStrategyTreeItemCommand", typeof(ICommand), typeof(StrategyTreeViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Like the other commands, it is replaced as a whole. WPF notices only a new reference,
        /// not changes inside the command object.
        /// </summary>
        public ICommand FavoriteCommand
        {
            get { return (ICommand)GetValue(FavoriteCommandProperty); }
            set { SetValue(FavoriteCommandProperty, value); }
        }

        public static readonly DependencyProperty FavoriteCommandProperty =
            DependencyProperty.Register("FavoriteCommand", typeof(ICommand), typeof(StrategyTreeViewModel), new PropertyMetadata(null));

    
        /// <summary>
        /// Font of the tree; the tree view sets it when the font setting changes.
        /// </summary>
        public XSFontInfo FontInfo
        {
            // SetValue rejects values that are not XSFontInfo, so this cast only ever sees one of
            // those or null. Null is also the starting value, since no metadata is given.
            get { return (XSFontInfo)GetValue(FontInfoProperty); }
            set { SetValue(FontInfoProperty, value); }
        }

        public static readonly DependencyProperty FontInfoProperty =
            DependencyProperty.Register(nameof(FontInfo), typeof(XSFontInfo), typeof(StrategyTreeViewModel));
    }
}
