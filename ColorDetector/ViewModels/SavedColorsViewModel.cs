/*
 * Backs a screen that fills one observable list from one of several color sources on demand, lets
 * the user select, save or delete a color, and exports the saved colors as text. Each list command
 * cancels any earlier fill, then on the main thread clears ColorsList and adds the chosen colors
 * while its own token is not cancelled. Saving and deleting go through the session's saved-color
 * store, which is also the source for export, whichever list is on screen. SelectedItem keeps at
 * most one item flagged IsSelected and refreshes command availability whenever it changes.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ColorDetector.Models;
using SkiaSharp;
using System.Collections.ObjectModel;
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.IO;
using System.Collections.Generic;

namespace ColorDetector.ViewModels
{
    /// <summary>
    /// Saved colors view model class.
    /// </summary>
    public class SavedColorsViewModel : BaseViewModel
    {

        /// <summary>
        /// Gets the back command.
        /// </summary>
        /// <value>The back command.</value>
        public ICommand BackCommand { 
            // Cancels a pending fill so it adds nothing to the list, then hides the list. Each
            // read of this property builds a new Command.
            get => new Command(()=>{
                if(fillCancellation != null) {
                    fillCancellation.Cancel();
                    fillCancellation.Dispose();
                    fillCancellation = null;
                }
                ShowView = false;
            });
        }

        /// <summary>
        /// Gets the saved colors list command.
        /// </summary>
        /// <value>The saved colors list command.</value>
        public ICommand SavedColorsListCommand { 
            get => new Command(()=>{

                // The analytics call is skipped when no analytics service is set on the session.
                Session.Instance.firebaseAnalyticsService?.LogEvent("listsSaved");

                if(fillCancellation != null) {
                    fillCancellation.Cancel();
                    fillCancellation.Dispose();
                    fillCancellation = null;
                }

                // The new token is captured in the queued lambda. Cancelling this source from a
                // later command stops this fill's additions.
                fillCancellation = new CancellationTokenSource();
                CancellationToken token = fillCancellation.Token;
                Device.BeginInvokeOnMainThread(()=> {
                    ColorsList.Clear();
                    IsMySavedColors = true;
                    ShowView = true;
                    // These entries are added as they are, so the shown items are the same objects
                    // held in the saved-color store.
                    Session.Instance.SavedColorsManagement.ColorsList.ForEach(x=> {
                        if(token.IsCancellationRequested == false) {
                            ColorsList.Add(x);
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Gets the ral colors list command.
        /// </summary>
        /// <value>The ral colors list command.</value>
        public ICommand RalColorsListCommand { 
            get => new Command(()=>{
                
                Session.Instance.firebaseAnalyticsService?.LogEvent("listsRal");

                if(fillCancellation != null) {
                    fillCancellation.Cancel();
                    fillCancellation.Dispose();
                    fillCancellation = null;
                }

                fillCancellation = new CancellationTokenSource();
                CancellationToken token = fillCancellation.Token;
                Device.BeginInvokeOnMainThread(()=> {
                    ColorsList.Clear();
                    IsMySavedColors = false;
                    ShowView = true;
                    ColorsDataBase.Instance.RalColors.ForEach(x=> {
                        if(token.IsCancellationRequested == false) {
                            // Each database color is wrapped in a new NamedColor, so selection
                            // flags on these items do not reach the database.
                            ColorsList.Add(new NamedColor(x));
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Gets the named colors list command.
        /// </summary>
        /// <value>The named colors list command.</value>
        public ICommand NamedColorsListCommand { 
            get => new Command(()=>{
                
                Session.Instance.firebaseAnalyticsService?.LogEvent("listsNamed");

                if(fillCancellation != null) {
                    fillCancellation.Cancel();
                    fillCancellation.Dispose();
                    fillCancellation = null;
                }

                fillCancellation = new CancellationTokenSource();
                CancellationToken token = fillCancellation.Token;
                Device.BeginInvokeOnMainThread(()=> {
                    
                    ColorsList.Clear();
                    ShowView = true;
                    IsMySavedColors = false;
                    
                    // Sorted by hue ascending before the items are added, so the list runs through
                    // the hues in order.
                    ColorsDataBase.Instance.AllColors.OrderBy(h => h.Hue).ToList().ForEach(x => {
                        if(token.IsCancellationRequested == false) {
                            ColorsList.Add(new NamedColor(x));
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Gets the HTML colors list command.
        /// </summary>
        /// <value>The HTML colors list command.</value>
        public ICommand HtmlColorsListCommand { 
            get => new Command(()=>{

                Session.Instance.firebaseAnalyticsService?.LogEvent("listsHtml");

                if(fillCancellation != null) {
                    fillCancellation.Cancel();
                    fillCancellation.Dispose();
                    fillCancellation = null;
                }

                fillCancellation = new CancellationTokenSource();
                CancellationToken token = fillCancellation.Token;
                Device.BeginInvokeOnMainThread(()=> {
                    ColorsList.Clear();
                    IsMySavedColors = false;
                    ShowView = true;
                    
                    ColorsDataBase.Instance.HTMLColors.ForEach(x => {
                        if(token.IsCancellationRequested == false) {
                            ColorsList.Add(new NamedColor(x));
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Gets the flat colors list command.
        /// </summary>
        /// <value>The flat colors list command.</value>
        public ICommand FlatColorsListCommand { 
            get => new Command(()=>{

                Session.Instance.firebaseAnalyticsService?.LogEvent("listsFlat");

                if(fillCancellation != null) {
                    fillCancellation.Cancel();
                    fillCancellation.Dispose();
                    fillCancellation = null;
                }

                fillCancellation = new CancellationTokenSource();
                CancellationToken token = fillCancellation.Token;
                Device.BeginInvokeOnMainThread(()=> {
                
                    ColorsList.Clear();
                    IsMySavedColors = false;
                    ShowView = true;
                    ColorsDataBase.Instance.FlatColors.ForEach(x => {
                        if(token.IsCancellationRequested == false) {
                            ColorsList.Add(new NamedColor(x));
                        }
                    });
                });

            });
        }


        /// <summary>
        /// Gets the export list command.
        /// </summary>
        /// <value>The export list command.</value>
        public  ICommand ExportListCommand { 
            get;
        }

        /// <summary>
        /// Gets the save color command.
        /// </summary>
        /// <value>The save color command.</value>
        public ICommand SaveColorCommand { 
            get;
        }

        /// <summary>
        /// Gets the delete color command.
        /// </summary>
        /// <value>The delete color command.</value>
        public ICommand DeleteColorCommand { 
            get;
        }



        /// <summary>
        /// Belongs to the most recent fill, or is null when no fill is pending. Each list command
        /// and BackCommand cancel, dispose and clear it before it is replaced.
        /// </summary>
        CancellationTokenSource fillCancellation;

        bool isMySavedColors = false;



        /// <summary>
        /// Gets or sets a value indicating whether this instance is my saved colors.
        /// </summary>
        /// <value><c>true</c> if this instance is my saved colors; otherwise, <c>false</c>.</value>
        public bool IsMySavedColors { 
            get => isMySavedColors; 
            set { 
                isMySavedColors = value;
                OnPropertyChanged(nameof(IsMySavedColors));
            }
        }

        bool showView = false;

        /// <summary>
        /// Gets or sets a value indicating whether the list view is shown.
        /// </summary>
        /// <value><c>true</c> if the list view is shown; otherwise, <c>false</c>.</value>
        public bool ShowView
            {
                get => showView;
                set
                {
                    showView = value;
                    OnPropertyChanged(nameof(ShowView));
                }
            }

        NamedColor selectedItem = null;


        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public NamedColor SelectedItem { 
            get => selectedItem; 
            set{
                // Clears the flag on the previous item first, so at most one item set through here
                // is marked selected.
                if(selectedItem!=null) {
                    selectedItem.IsSelected = false;
                }
                selectedItem = value;
                if(selectedItem !=null) {
                    selectedItem.IsSelected = true;
                }
                OnPropertyChanged(nameof(SelectedItem));
                // Delete and export availability depend on the selection and the list, so both are
                // re-evaluated here.
                RefreshCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the colors list.
        /// </summary>
        /// <value>The colors list.</value>
        public ObservableCollection<NamedColor> ColorsList {
            get;
            set;
        } = new ObservableCollection<NamedColor>();


        /// <summary>
        /// Initializes a new instance of the <see cref="SavedColorsViewModel"/> class.
        /// </summary>
        public SavedColorsViewModel() {
            Title = "Saved Colors";
            // Starts with a copy of the saved colors; later adds and removes on ColorsList do not
            // touch the store.
            ColorsList = new ObservableCollection<NamedColor>(Session.Instance.SavedColorsManagement.ColorsList);
            // Export is enabled only while the shown list has items, although ExportList itself
            // reads the saved-color store.
            ExportListCommand = new Command(()=>{ExportList();}, ()=>{return ColorsList.Count > 0;});
            SaveColorCommand = new Command(() => {SaveColor(); });
            // Removes the color from the store and from the shown list, then re-evaluates the
            // commands. Removing a color that is not in ColorsList leaves the list unchanged.
            DeleteColorCommand = new Command(() =>{ 
                    Session.Instance.SavedColorsManagement.DeleteColor(SelectedItem);
                    ColorsList.Remove(SelectedItem);
                    RefreshCanExecute();
                 }, ()=>{return SelectedItem != null;});
            // Must come after all commands are assigned, because the setter calls
            // RefreshCanExecute, which casts each command and calls ChangeCanExecute on it.
            SelectedItem = new NamedColor(SKColors.White);
        }

        /// <summary>
        /// Refreshes the inner commands CanExecute stage.
        /// </summary>
        public override void RefreshCanExecute() {
            (ExportListCommand as Command).ChangeCanExecute();
            (SaveColorCommand as Command).ChangeCanExecute();
            (DeleteColorCommand as Command).ChangeCanExecute();
        }

        /// <summary>
        /// Refreshs the Color List.
        /// </summary>
        internal void RefreshColorLists() {
            // Refills only while the saved list is the one shown, so colors changed elsewhere show
            // up without replacing another list the user is viewing.
            if(IsMySavedColors == true && showView == true) {
                SavedColorsListCommand.Execute(null);
            }
        }

        /// <summary>
        /// Saves the color in the local file.
        /// </summary>
        void SaveColor() {
            if (SelectedItem != null) {
                // Inserted at the front and saved right away. Saving the same color twice gives
                // two entries.
                Session.Instance.SavedColorsManagement.ColorsList.Insert(0, SelectedItem);
                Session.Instance.SavedColorsManagement.SaveData();
                App.Current.MainPage.DisplayAlert("", string.Format(Resx.AppResources.save_color_result, SelectedItem.Name), "OK");
            }
        }

        /// <summary>
        /// Exports the list.
        /// </summary>
        public async void ExportList() {
            Session.Instance.firebaseAnalyticsService?.LogEvent("listsExport");

            // A null or empty store skips the action sheet entirely.
            if (Session.Instance.SavedColorsManagement.ColorsList != null && Session.Instance.SavedColorsManagement.ColorsList.Count>0) {
                string action = await Application.Current.MainPage.DisplayActionSheet(Resx.AppResources.export_options, "Cancel", null, "Clipboard", "CSV File", "TXT File");
                // One header line, then one "R , G , B" line per saved color with each value
                // rounded to the nearest integer. A color with red 254.6 is written as 255.
                string filecontent = "R , G , B \n";
                foreach (NamedColor color in Session.Instance.SavedColorsManagement.ColorsList) {
                    filecontent += string.Format("{0} , {1} , {2} \n", (int)Math.Round(color.Red), (int)Math.Round(color.Green), (int)Math.Round(color.Blue));
                }
                // Cancel, or dismissing the sheet, matches no case and shares nothing.
                switch (action) {
                    case "Clipboard":
                        await Share.RequestAsync(new ShareTextRequest {
                            Text = filecontent,
                            Title = "RGBColorDetector"
                        });
                        break;

                    case "CSV File":
                        string filename = "colors.csv";
                        // A fixed name in the cache directory, so each CSV export overwrites the
                        // previous file before it is shared.
                        string localpath = Path.Combine(FileSystem.CacheDirectory, filename);
                        File.WriteAllText(localpath, filecontent);
                        await Share.RequestAsync(new ShareFileRequest {
                            Title = "RGBColorDetector",
                            File = new ShareFile(localpath)
                        });
                        break;

                    case "TXT File":
                        string filename2 = "colors.txt";
                        string localpath2 = Path.Combine(FileSystem.CacheDirectory, filename2);
                        // Writes the same text as the CSV case; only the file name differs.
                        File.WriteAllText(localpath2, filecontent);
                        await Share.RequestAsync(new ShareFileRequest {
                            Title = "RGBColorDetector",
                            File = new ShareFile(localpath2)
                        });
                        break;
                    
                }
            }
        }
    }
}
