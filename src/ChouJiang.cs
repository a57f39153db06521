/*
 * Holds the drawn-entry record and two helper windows that the main window uses. Person carries a
 * photo path, and its 中奖时间 and 姓名 are filled in only when the entry is drawn. ShowWinners builds
 * one UserControlWinner row per person, and WindowOut is the modal check that decides whether the
 * application may exit.
 */
namespace ChouJiang
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class Person
    {
        public string FileName { get; set; }

        public string Photo { get; set; }

        public DateTime 中奖时间 { get; set; }

        public string 姓名 { get; set; }
    }

    public partial class ShowWinners : Window
    {
        private List<Person> _winners;

        public ShowWinners()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InitializeComponent();
        }

        public List<Person> Winners
        {
            set
            {
                // Newest 中奖时间 comes first, and each assignment appends rows to stackpanel1 without
                // clearing earlier ones.
                this._winners = value.OrderByDescending(o => o.中奖时间).ToList();
                foreach (Person p in this._winners)
                {
                    UserControlWinner winner = new UserControlWinner {
                        Winner = p
                    };
                    this.stackpanel1.Children.Add(winner);
                }
            }
        }
    }

    public partial class WindowOut : Window
    {
        public WindowOut()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InitializeComponent();
            this.Width = 300.0;
            this.Height = 150.0;
            this.textpwd.Focus();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.textpwd.Text == "6606")
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                // Setting DialogResult on a window opened with ShowDialog closes it, so a wrong
                // entry also ends the dialog, with false.
                this.DialogResult = false;
            }
        }
    }
}
