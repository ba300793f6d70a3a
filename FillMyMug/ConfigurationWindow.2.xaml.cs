/*
 * Edits the ConfigurationInformation object it is given. When a stored name and password exist,
 * the constructor logs in to list albums and select the default album. Changing the password
 * unchecks the save box, and checking it again with a new password tries a login and reloads the
 * list. OK copies the fields back and writes them to the registry through storeData, while Cancel
 * only closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SmugMugApiWrapper;

namespace FillMyMug
{
    /// <summary>
    /// Interaction logic for ConfigurationWindow.xaml
    /// </summary>
    public partial class ConfigurationWindow : Window
    {
        /// <summary>
        /// This is the caller's own instance, so the values set on OK reach the caller without any
        /// return value.
        /// </summary>
        private ConfigurationInformation _config;

        public ConfigurationWindow(ConfigurationInformation config)
        {
            InitializeComponent();
            _config = config;

            userNameTextBox.Text = _config.userName;
            userPasswordPasswordBox.Password = _config.userPassword;

            // A login is tried only when both the name and the password are present; if either is
            // empty, the album list stays empty.
            if (!string.IsNullOrEmpty(_config.userName) && !string.IsNullOrEmpty(_config.userPassword))
            {
                try
                {
                    SmugMugApi api = new SmugMugApi(_config.userName, config.userPassword);
                    List<SmugMugAlbumInfo> albums = api.GetAlbums();

                    albumListBox.ItemsSource = albums;
                    albumListBox.DisplayMemberPath = "AlbumName";

                    if (albums != null && !string.IsNullOrEmpty(_config.defaultAlbum))
                    {
                        // Find returns null when no album name matches exactly, which leaves
                        // nothing selected.
                        albumListBox.SelectedItem = albums.Find(album => album.AlbumName == _config.defaultAlbum);
                    }

                    // This is set only after a successful login, and the password box already
                    // holds the stored password, so the Checked handler finds them equal and skips
                    // a second login.
                    savePasswordCheckbox.IsChecked = _config.saveUserLoginInfo;
                }
                catch
                {
                    MessageBox.Show("unable to connect to smugmug, check your username and password and try again", "Try Again", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {       
            //store the user info
            _config.userName = userNameTextBox.Text.Trim();
            // With the box cleared, the password is blanked on the object itself, not only in what
            // storeData writes.
            if (savePasswordCheckbox.IsChecked.Value)
            {
                _config.userPassword = userPasswordPasswordBox.Password;
            }
            else _config.userPassword = "";

            SmugMugAlbumInfo info = albumListBox.SelectedItem as SmugMugAlbumInfo;
            if (info != null)
            {
                _config.defaultAlbum = info.AlbumName;
            }

            //bool value
            _config.saveUserLoginInfo = savePasswordCheckbox.IsChecked.Value;
            _config.storeData();

            Close();
        }

        /// <summary>
        /// Any edit, even typing a first password, makes the user check the box again, and that
        /// runs the login test in savePasswordCheckbox_Checked.
        /// </summary>
        private void userPasswordPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            //if we change it, then it's no allowed to save
            if (savePasswordCheckbox.IsChecked.Value)
            {
                savePasswordCheckbox.IsChecked = false;
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void savePasswordCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            //this is slightly redundant but if we're saving the password, then we have to try logging in 
            //and make sure nothing crazy happens with the password, like make sure we can log in successfully
            if (savePasswordCheckbox.IsChecked.Value)
            {
                // An empty password or one equal to the stored password skips the test, and the
                // box stays checked.
                if (!string.IsNullOrEmpty(userPasswordPasswordBox.Password) && userPasswordPasswordBox.Password != _config.userPassword)
                {
                    try
                    {
                        SmugMugApi api = new SmugMugApi(userNameTextBox.Text, userPasswordPasswordBox.Password);
                        albumListBox.ItemsSource = api.GetAlbums();
                        albumListBox.DisplayMemberPath = "AlbumName";
                    }
                    catch (Exception ex)
                    {
                        // ItemsSource must be cleared before Items can be changed directly; the
                        // error text then becomes the only list entry.
                        albumListBox.ItemsSource = null;
                        albumListBox.Items.Clear();
                        albumListBox.Items.Add(ex.Message.ToString());
                        savePasswordCheckbox.IsChecked = false;
                    }
                }
            }
        }
    }
}
