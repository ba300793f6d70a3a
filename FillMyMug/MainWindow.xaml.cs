/*
 * Dropping files on the cup image uploads them to the configured default album with the stored
 * credentials. If the name or password is empty, the drop instead shows a message and opens the
 * configuration dialog, and the dropped files are not uploaded. One ConfigurationInformation,
 * created with the window, is shared with every ConfigurationWindow, so edits there apply to later
 * drops.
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

        /// <summary>
        /// Created during window construction, so the registry read happens then, and an error
        /// there stops the window from being built.
        /// </summary>
        private ConfigurationInformation _configurationInfo = new ConfigurationInformation();

        public Main()
            
        {
            InitializeComponent();
        }

        private void DragWindow(object sender, MouseButtonEventArgs mba)
        {
            // DragMove only works while the left mouse button is down, so this must handle a
            // left-button-down event.
            DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cupImage_Drop(object sender, DragEventArgs e)
        {
            // Kept so the cursor can be restored on both exit paths after switching to the wait
            // cursor.
            Cursor mouse = Cursor;
            e.Handled = true;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                Cursor = Cursors.Wait;
                if(String.IsNullOrEmpty(_configurationInfo.userName) || String.IsNullOrEmpty(_configurationInfo.userPassword))
                {
                    MessageBox.Show("You must enter configuration inforamtion", "Invalid config", MessageBoxButton.OK);
                    
                    ConfigurationWindow w = new ConfigurationWindow(_configurationInfo);
                    w.ShowDialog();
                    Cursor = mouse;
                    return;
                    
                }
                try
                {
                    SmugMugApi api = new SmugMugApi(_configurationInfo.userName, _configurationInfo.userPassword);
                    // With conversion on, FileDrop data comes back as an array of full paths, one
                    // per dropped file or folder.
                    string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                    List<string> fileList = new List<string>(files);

                    PostPicturesToSmugMugArguments args = new PostPicturesToSmugMugArguments();
                    // The album is chosen by name, the string saved from the dialog's list.
                    args.AlbumName = _configurationInfo.defaultAlbum;
                    api.PostPicturesToSmugMug(fileList, args);
                }//try
                catch (Exception exception)
                {
                    // Shows the whole exception text, stack trace included, not just the message.
                    MessageBox.Show(exception.ToString(), "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }//catch
                Cursor = mouse;
             }
        }

        private void cupImage_DragEnter(object sender, DragEventArgs e)
        {
            // Offering Copy lets the drop be accepted; DragLeave resets it to None.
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
            ConfigurationWindow w = new ConfigurationWindow(_configurationInfo);
            w.ShowDialog();
        }
    }
}
