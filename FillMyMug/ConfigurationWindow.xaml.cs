/*
 * Dialog that edits the ConfigurationInformation it is given. The constructor copies the stored
 * values into the controls and, when both credentials are present, logs in to list albums for
 * choosing the default. Editing the password unticks the save box. Re-ticking it with a new
 * password logs in again and reloads the list. OK copies the controls back and calls storeData,
 * while Cancel closes without changing the object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography;
using SmugMugApiWrapper;

namespace FillMyMug
{
    /// <summary>
    /// Interaction logic for ConfigurationWindow.xaml
    /// </summary>
    public partial class ConfigurationWindow : Window
    {
        /// <summary>
        /// The same instance the main window holds, so changes made in OK are seen by its later
        /// drops without reloading.
        /// </summary>
        private ConfigurationInformation _config;

        public ConfigurationWindow(ConfigurationInformation config)
        {
            InitializeComponent();
            _config = config;
            userNameTextBox.Text = _config.userName;
            userPasswordPasswordBox.Password = _config.userPassword;
            if(!String.IsNullOrEmpty(_config.userName) && !String.IsNullOrEmpty(_config.userPassword))
            {
                try
                {
                    SmugMugApi api = new SmugMugApi(_config.userName, config.userPassword);
                
                    // okButton casts the selected item to string, so the listed values must be
                    // album-name strings.
                    albumListBox.ItemsSource = api.GetAlbums().Values;
                    if(!String.IsNullOrEmpty(_config.defaultAlbum))
                        albumListBox.SelectedItem = _config.defaultAlbum;
                    // Set only after a successful login; on failure the box keeps its markup
                    // state.
                    savePasswordCheckbox.IsChecked = _config.saveUserLoginInfo;
                }//try
                catch
                {
                    MessageBox.Show("unable to connect to smugmug, check your username and password and try again", "Try Again", MessageBoxButton.OK, MessageBoxImage.Hand);
                }//catch
            }
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            _config.userName = userNameTextBox.Text.Trim();
            // Unticked means the password is cleared in memory too, so the next drop on the main
            // window finds it empty and opens this dialog again.
            if((bool)savePasswordCheckbox.IsChecked)
                _config.userPassword = userPasswordPasswordBox.Password;
            else
                _config.userPassword = "";

            // Without an album selected from the loaded albums (none loaded, or an error text in
            // their place) the previous default stays.
            if (albumListBox.ItemsSource != null && albumListBox.SelectedItem != null)
                _config.defaultAlbum = (string)albumListBox.SelectedItem;
            // Must be set before storeData, which reads it to decide whether to write the
            // credentials or empty blobs.
            _config.saveUserLoginInfo = (bool)savePasswordCheckbox.IsChecked;
            _config.storeData();
            
            Close();
        }

        /// <summary>
        /// Any edit unticks the box, so re-ticking runs savePasswordCheckbox_Checked and checks the
        /// new password.
        /// </summary>
        private void userPasswordPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if( (bool)savePasswordCheckbox.IsChecked)
                savePasswordCheckbox.IsChecked = false;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void savePasswordCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            if(!(bool)savePasswordCheckbox.IsChecked) return; // No Work IsChecked is False

            // Repopulate List load only if a new password is put in, otherwise we are probably resetting the old one again accidently ... 
            if (!String.IsNullOrEmpty(userPasswordPasswordBox.Password) && userPasswordPasswordBox.Password != _config.userPassword)
            {
                try
                {
                    SmugMugApi api = new SmugMugApi(userNameTextBox.Text, userPasswordPasswordBox.Password);
                    albumListBox.ItemsSource = api.GetAlbums().Values;
                }//try
                catch (Exception ex)
                {
                    // ItemsSource must be cleared before Items is changed directly, since WPF
                    // throws while a source is bound. With it null, OK ignores the error text.
                    albumListBox.ItemsSource = null;
                    albumListBox.Items.Clear();
                    albumListBox.Items.Add(ex.Message.ToString());
                    // Unticking after a failed login means OK will store an empty password.
                    savePasswordCheckbox.IsChecked = false;
                }//catch
            }//if

        }
    }
}
