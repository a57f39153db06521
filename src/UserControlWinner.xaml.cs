/*
 * Shows a drawn winner: setting Winner loads that person's photo into the image and their name
 * into the label.
 */
namespace ChouJiang
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Resources;

    public partial class UserControlWinner : UserControl
    {
        public UserControlWinner()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Write-only; assigning null throws as soon as Photo is read.
        /// </summary>
        public Person Winner
        {
            set
            {
                // Photo is a relative path, read beside the application as MainWindow.ShowAperson
                // reads it.
                BitmapImage image = new BitmapImage();
                StreamResourceInfo remoteStream = Application.GetRemoteStream(new Uri(value.Photo, UriKind.Relative));
                image.BeginInit();
                // OnLoad makes EndInit decode the whole image, so closing the stream afterwards
                // leaves the picture intact.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = remoteStream.Stream;
                image.EndInit();
                remoteStream.Stream.Close();
                this.imgwinner.Source = image;
                this.lblname.Content = value.姓名;
            }
        }
    }
}
