using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PASSOS
{
    // Interaction logic for TechConfWindow.xaml
    // TechnikConfigWindow ist der Teil des Interfaces, der es dem Nutzer ermöglicht,
    // eine oder mehrere Patientenspezifische Techniken in der Options-Liste zu
    // hinterlegen (der obere Block des Windows),
    // d.h. er zeigt die dort hinterlegten Techniken (die Basistechniken ausgenommen)
    // mit Namen an, zeigt Remove- und Add-Buttons, die Techniken aus dieser Liste
    // löschen oder in diese hinzufügen kann, und ermöglicht es den Nutzer, die
    // entsprechende technische Konfiguration 
    // (enstprechend TechnikConfigWindow) zu öffnen und zu konfigurieren.
    public partial class TechConfWindow : Window
    {
        // This window uses its own datacontext, not the mainwindow datacontext,
        // Because only these techniques defined by the user should be recorded,
        // the mainwindows techniques should stay unaltered as long as no OK signal
        // is given to the program.

        public UserConfDataContext ucdc;

        // setting up the Constructor for this window, incl. the data context
        public TechConfWindow()
        {
            // The context reads the stored techniques and is created before InitializeComponent
            // and assigned after it. Edits in this window only touch this copy until OK writes it.
            ucdc = new UserConfDataContext();

            InitializeComponent();
            this.DataContext = ucdc;
        }

        // The remove_Clich method deletes technique from the list. However,
        // those that are part of the PASSOS standard package cannot be removed
        // (but they can be just cancelled out from showing up
        private void TcRemove_Click(object sender, RoutedEventArgs e)
        {
            // Make sure, that a technique is selected
            if (ucdc.SelectedIndex < 0 || ucdc.SelectedIndex >= ucdc.TechniqueOC.Count)
            {
                // A negative index means nothing is selected. SelectedIndex reaches ucdc through
                // the ListBox binding, which is two-way by default for a Selector.
                MessageBox.Show("Please select technique first.", "Input Failure", MessageBoxButton.OK
                    , MessageBoxImage.Exclamation);
                return;
            }
            // Make sure it is not a default technique
            else if (!ucdc.TechniqueOC[ucdc.SelectedIndex].Editable)
            {
                // Techniques with Editable false are the base techniques. They stay in the list
                // and can only be hidden through Configure.
                MessageBox.Show("This is a PASSOS base technique and cannot be removed. In order to disable it"
                   + " from the main window, press \"Configure\" and uncheck \"Show in main window\"" 
                   , "Input Failure", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            else if (MessageBox.Show("Remove technique \"" + ucdc.TechniqueOC[ucdc.SelectedIndex].Name + "\"."
                , "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
            {
                // Technique must be deleted if selected, but messageInput is
                // positive
                ucdc.TechniqueOC.RemoveAt(ucdc.SelectedIndex);
            }
            else
            {
                // Technique mustn't be deleted if selected, and the request
                // is therefore cancelled
                return;
            }
        }

        // The tcAdd_lKick method allows to add data (via the TechAddWindow) to the
        // data context of user-defined techniques (see ucdc).
        private void TcAdd_Click(object sender, RoutedEventArgs e)
        {
            // Create a dictionaray with an entry for each technique in the
            // user conf window (the ucdc) - only the ones with the editalbe flag set
            // to false
            Dictionary<string, Technique> tempdic = new Dictionary<string, Technique>();
            // Only base techniques are handed to TechAddWindow, keyed by name, so two base
            // techniques with the same name make Dictionary.Add throw.
            foreach (Technique temp in ucdc.TechniqueOC)
            {
                if (!temp.Editable)
                {
                    tempdic.Add(temp.Name, temp);
                }
            }
            // Show the TechAddWindow such that the user can define a new
            // technique.
            TechAddWindow addwin = new TechAddWindow(tempdic);
            // ShowDialog blocks until the dialog closes, and the result is only used when its OK
            // flag is set.
            addwin.ShowDialog();
            // Ask, whether the user has confirmed his entries and, therefore,
            // the new technique.
            if (addwin.OK)
            {
                // The new technique is appended at the end and is only stored on disk when this
                // window's OK is pressed.
                ucdc.TechniqueOC.Add(addwin.Technique);
            }
        }

        // the tcConfigkClick method edits a technique in the list without erasing the technique
        // from the list before.
        private void TcConfigure_Click(object sender, RoutedEventArgs e)
        {
            // Make sure that a technique is selected
            if (ucdc.SelectedIndex < 0 || ucdc.SelectedIndex >= ucdc.TechniqueOC.Count)
            {
                MessageBox.Show("Please select technique first.", "Input Failure", MessageBoxButton.OK
                    , MessageBoxImage.Exclamation);
                return;
            }
            // Create a dictionaray with an entry for each technique in the
            // user conf window (the ucdc) - only the ones with the editalbe flag set
            // to false
            Dictionary<string, Technique> tempdic = new Dictionary<string, Technique>();
            foreach (Technique temp in ucdc.TechniqueOC)
            {
                if (!temp.Editable)
                {
                    tempdic.Add(temp.Name, temp);
                }
            }
            
            // Show the TechAddWindow such that the user can edit the current
            // (already selected) technique.
            TechAddWindow addwin = new TechAddWindow(ucdc.TechniqueOC[ucdc.SelectedIndex], tempdic);
            // On OK the slot at the same index is overwritten, which keeps the list order.
            // ObservableCollection reports this as a replacement, so the ListBox refreshes.
            addwin.ShowDialog();
            // Ask, whether the user has confirmed his entries and, therefore,
            // the edited technique.
            if (addwin.OK)
            {
                ucdc.TechniqueOC[ucdc.SelectedIndex] = addwin.Technique;
            }
        }

        // the tcCancel kclick method closes the window incl. data context without
        // writing any changes
        private void TcCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written, and the edited collection is discarded with the window.
            Close();
        }

        // The tcOK_kClich method writes the content of the user conf window to 
        // the file
        private void TcOK_Click(object sender, RoutedEventArgs e)
        {
            // Write the Technqiue List
            UserDataContext.WriteTechniques(ucdc.TechniqueOC);
            // The window closes only after the write, so an exception from WriteTechniques leaves
            // it open. The whole collection is written, base techniques included.
            this.Close();
        }

    }

    // This class represents the data context of the TechConfWindow, which allow the following:
    // Store the techniques shown in the list box and the number of the selected
    // entry as SelectedIndex: This allows it to delete a technique
    //, to edit a technique if the index is known and to add techniques if new ones arrive
    // therefore, it is a data context similar to the one de main window has.
    // Adding of techniques is done by the TechAddWindow
    public class UserConfDataContext
    {
        // Implement a constructor for the data context
        public UserConfDataContext()
        {
            // read in the currently stored techniques
            TechniqueOC = UserDataContext.ReadInTechniques(true);
        }

        // read-in of all techniqies any action taken in the userConf-Window is deferred
        // until the mainWindow is loaded. 
        public System.Collections.ObjectModel.ObservableCollection<Technique> TechniqueOC { get; set; }

        // SelectedIndex is the number of the selected technique in the ListBox
        // (i.e. the number of technique to work on)
        public int SelectedIndex { get; set; }
    }
}
