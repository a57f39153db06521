/*
 * Runs a photo draw in which every file in the images folder becomes a Person in the pool. A timer
 * shows a random one 50 times a second, and stopping it freezes the current pick with a glow. A
 * draw, from the button or a double click on the photo, plays a one-second shrink animation on an
 * overlay canvas. When that finishes, the shown person moves from persons to winners, gets 中奖时间
 * and 姓名, and the winners list opens modally. nowid is the shared index of the displayed person,
 * written by ShowAperson and by the animation handler.
 */
namespace ChouJiang
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Media3D;
    using System.Windows.Resources;
    using System.Windows.Threading;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Pool of people still eligible; drawn people leave it, and undo puts them back at its
        /// end.
        /// </summary>
        private List<Person> persons = new List<Person>();
        /// <summary>
        /// Index into persons of the person currently displayed; it is meaningful only while
        /// persons is non-empty.
        /// </summary>
        private int nowid;
        private List<Person> winners = new List<Person>();
        private DispatcherTimer dtimer;
        private Storyboard myStoryboard;

        public MainWindow()
        {
            this.InitializeComponent();
            this.InitData();
            this.ShowAperson();
            if (this.dtimer == null)
            {
                this.dtimer = new DispatcherTimer();
                // 0.02 s gives 50 ticks a second, each picking a new random person.
                this.dtimer.Interval = TimeSpan.FromSeconds(0.02);
                this.dtimer.Tick += this.dtimer_Tick;
            }
            // The counter reads winners/remaining, e.g. 3 drawn from 50 files shows "3/47".
            this.labelwinners.Content = this.winners.Count.ToString() + "/" + this.persons.Count.ToString();
        }

        private void add2winners_Click(object sender, RoutedEventArgs e)
        {
            this.ShowAnimation();
        }

        private void Button_MouseDown(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("需要撤销最近一次中奖记录么？", "撤销确认", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (this.winners.Count == 0)
                {
                    return;
                }
                // Sorting newest 中奖时间 first makes index 0 the latest draw; the restored person
                // keeps their 中奖时间 and 姓名.
                this.winners = this.winners.OrderByDescending(o => o.中奖时间).ToList();
                Person item = this.winners[0];
                this.winners.RemoveAt(0);
                this.persons.Add(item);
                this.labelwinners.Content = this.winners.Count.ToString() + "/" + this.persons.Count.ToString();
                MessageBox.Show(item.姓名 + " 的中奖记录已经撤销，" + item.姓名 + "可参加下一轮抽奖。");
            }
        }

        private void dtimer_Tick(object sender, EventArgs e)
        {
            this.ShowAperson();
        }

        private void imgperson_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                this.ShowAnimation();
            }
        }

        private void InitData()
        {
            // The folder is relative to the process working directory, and every file in it is
            // taken, whatever its type.
            FileInfo[] files = new DirectoryInfo("images").GetFiles();
            if (files != null)
            {
                foreach (FileInfo info in files)
                {
                    // Photo stays a relative path so that ShowAperson can open it through
                    // Application.GetRemoteStream.
                    Person item = new Person {
                        FileName = info.Name,
                        Photo = "images/" + info.Name
                    };
                    this.persons.Add(item);
                }
            }
            else
            {
                MessageBox.Show("没有图片！");
            }
        }

        private void labelwinners_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void labelwinners_MouseDown(object sender, MouseButtonEventArgs e)
        {
            new ShowWinners { Winners = this.winners }.Show();
        }

        private void myStoryboardCompleted(object sender, EventArgs eventArgs)
        {
            // ShowAnimation points nowid at the animated person again before this runs.
            // These steps read persons[nowid], so RemoveAt must stay last.
            this.persons[this.nowid].中奖时间 = DateTime.Now;
            // 姓名 drops the last four characters of the file name, e.g. "abc.jpg" becomes "abc";
            // lblNameShow uses the same rule.
            this.persons[this.nowid].姓名 = this.persons[this.nowid].FileName.Substring(0, this.persons[this.nowid].FileName.Length - 4);
            this.winners.Add(this.persons[this.nowid]);
            this.persons.RemoveAt(this.nowid);
            this.labelwinners.Content = this.winners.Count.ToString() + "/" + this.persons.Count.ToString();
            // ShowDialog blocks here, so the overlay canvases stay on screen until the winners
            // window is closed.
            new ShowWinners { Winners = this.winners }.ShowDialog();
            // Walks grid1's children backwards so that removing one does not shift those not yet
            // visited; this clears every overlay, including any left by repeated draws.
            for (int i = VisualTreeHelper.GetChildrenCount(this.grid1) - 1; i >= 0; i--)
            {
                DependencyObject child = VisualTreeHelper.GetChild(this.grid1, i);
                if (child is Canvas)
                {
                    this.grid1.Children.Remove((Canvas) child);
                }
            }
            // Refreshes the display, because the shown person was just removed and nowid may no
            // longer point at anyone.
            this.ShowAperson();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is always cancelled here; the app ends only through Shutdown after WindowOut
            // reports true.
            e.Cancel = true;
            WindowOut windowOut = new WindowOut();
            windowOut.ShowDialog();
            if (windowOut.DialogResult == true)
            {
                Application.Current.Shutdown();
            }
        }

        private void ShowAnimation()
        {
            // With nobody left in the pool there is no one to draw.
            if (this.persons.Count == 0)
            {
                return;
            }
            // The person shown now is the one recorded, even if the timer moves nowid meanwhile.
            Person person = this.persons[this.nowid];
            // The overlay covers the grid with back.jpg from the application resources and gets
            // its own name scope, so the storyboard can resolve "mypic" when started with
            // Begin(content).
            Canvas content = new Canvas {
                Margin = new Thickness(0.0)
            };
            content.Background = new ImageBrush {
                ImageSource = new BitmapImage(new Uri("pack://application:,,,/back.jpg")),
                Stretch = Stretch.UniformToFill
            };
            NameScope.SetNameScope(content, new NameScope());
            // Takes the current ImageSource, so later timer ticks that replace imgperson.Source do
            // not change the animated picture.
            Image element = new Image {
                Width = 200.0,
                Height = 200.0,
                Stretch = Stretch.UniformToFill,
                Source = this.imgperson.Source,
                Margin = new Thickness(250.0, 80.0, 0.0, 0.0),
                Name = "mypic"
            };
            content.RegisterName(element.Name, element);
            content.Children.Add(element);
            this.grid1.Children.Add(content);
            // Width and height shrink from 200 to 0 while the margin moves toward the top-left, so
            // the photo appears to fly into the corner over one second.
            DoubleAnimation animation = new DoubleAnimation {
                From = 200,
                To = 0,
                Duration = new Duration(TimeSpan.FromSeconds(1))
            };
            DoubleAnimation animation2 = new DoubleAnimation {
                From = 200,
                To = 0,
                Duration = new Duration(TimeSpan.FromSeconds(1))
            };
            ThicknessAnimation animation3 = new ThicknessAnimation {
                From = new Thickness(element.Margin.Left, element.Margin.Top, 0.0, 0.0),
                To = new Thickness(0.0, 0.0, 590.0, 190.0),
                Duration = new Duration(TimeSpan.FromSeconds(1))
            };
            this.myStoryboard = new Storyboard();
            this.myStoryboard.Children.Add(animation);
            Storyboard.SetTargetName(animation, element.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(FrameworkElement.WidthProperty));
            this.myStoryboard.Children.Add(animation2);
            Storyboard.SetTargetName(animation2, element.Name);
            Storyboard.SetTargetProperty(animation2, new PropertyPath(FrameworkElement.HeightProperty));
            this.myStoryboard.Children.Add(animation3);
            Storyboard.SetTargetName(animation3, element.Name);
            Storyboard.SetTargetProperty(animation3, new PropertyPath(FrameworkElement.MarginProperty));
            this.myStoryboard.Completed += (sender, eventArgs) =>
            {
                // -1 when an earlier animation of the same person has already recorded them.
                this.nowid = this.persons.IndexOf(person);
                if (this.nowid >= 0)
                {
                    this.myStoryboardCompleted(sender, eventArgs);
                }
            };
            this.myStoryboard.Begin(content);
        }

        private void ShowAperson()
        {
            if (this.persons.Count == 0)
            {
                return;
            }
            // Next's upper bound is exclusive, so index runs from 0 to Count - 1.
            int index = new Random().Next(0, this.persons.Count);
            this.nowid = index;
            this.lblNameShow.Content = this.persons[index].FileName.Substring(0, this.persons[index].FileName.Length - 4);
            BitmapImage image = new BitmapImage();
            Uri uriResource = new Uri(this.persons[index].Photo, UriKind.Relative);
            // A relative URI here is resolved against the application's site of origin, the files
            // beside it, rather than its compiled resources.
            StreamResourceInfo remoteStream = Application.GetRemoteStream(uriResource);
            image.BeginInit();
            // OnLoad reads the whole file in EndInit, so the stream can be closed straight after.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = remoteStream.Stream;
            image.EndInit();
            remoteStream.Stream.Close();
            this.imgperson.Source = image;
        }

        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            // Restarting the shuffle also removes the glow that stopTimer puts on the frozen pick.
            this.dtimer.Start();
            this.imgperson.Effect = null;
        }

        private void stopTimer(object sender, RoutedEventArgs e)
        {
            this.dtimer.Stop();
            // A white shadow with zero depth and a blur radius of 100 shows as a glow all around
            // the selected photo.
            DropShadowEffect effect = new DropShadowEffect {
                ShadowDepth = 0.0,
                Color = Colors.White,
                Opacity = 1.0,
                BlurRadius = 100.0
            };
            this.imgperson.Effect = effect;
        }
    }
}
