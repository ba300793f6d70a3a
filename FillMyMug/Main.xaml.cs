/*
 * Runs the mug window: files dropped on the cup image are uploaded through SmugMugApi to the
 * default album held in a ConfigurationInformation read from the registry when the window is
 * built. If the name or password is missing, a drop opens the configuration dialog instead, and
 * those files are not uploaded. The configuration button opens the same dialog on the same object,
 * so its edits apply to later drops.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SmugMugApiWrapper;

namespace FillMyMug
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        private ConfigurationInformation _configurationInfo = new ConfigurationInformation();

        public Main()
        {
            InitializeComponent();
        }

        private void DragWindow(object sender, MouseButtonEventArgs mba)
        {
            DragMove();
        }

        private void cupImage_Drop(object sender, DragEventArgs e)
        {
            // The cursor is saved first because each file-drop path sets the wait cursor and must
            // put this one back.
            Cursor origCursor = Cursor;
            e.Handled = true;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                Cursor = Cursors.Wait;

                if (string.IsNullOrEmpty(_configurationInfo.userName) || string.IsNullOrEmpty(_configurationInfo.userPassword))
                {
                    MessageBox.Show("You must enter configuration inforamtion", "Invalid config", MessageBoxButton.OK);
                    ConfigurationWindow wnd = new ConfigurationWindow(this._configurationInfo);
                    wnd.ShowDialog();

                    Cursor = origCursor;
                    return;
                }

                try
                {
                    SmugMugApi api = new SmugMugApi(_configurationInfo.userName, _configurationInfo.userPassword);
                    // Several dropped files arrive as one array, and all of them go to
                    // PostPicturesToSmugMug in a single call.
                    string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];

                    List<string> fileList = new List<string>(files);
                    PostPicturesToSmugMugArguments args = new PostPicturesToSmugMugArguments();
                    args.AlbumName = _configurationInfo.defaultAlbum;

                    api.PostPicturesToSmugMug(fileList, args);

                }
                catch(Exception exception)
                {
                    // Any failure, including a rejected login, is shown with its full exception
                    // text, and the cursor is then restored below.
                    MessageBox.Show(exception.ToString(), "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                Cursor = origCursor;             
            }            
        }

        private void cupImage_DragEnter(object sender, DragEventArgs e)
        {
            // A copy effect is offered for any dragged data, even non-file data that cupImage_Drop
            // then ignores.
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        private void cupImage_DragLeave(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void exitAppButton_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown(0);
        }

        private void configurationButton_Click(object sender, RoutedEventArgs e)
        {
            ConfigurationWindow wnd = new ConfigurationWindow(this._configurationInfo);
            wnd.Owner = this;
            wnd.ShowDialog();
        }    
    }
}
