// Stand-in for the EsaWizard control library (an outside assembly, not part of this program):
// a plain replacement offering only what SetupDatabase uses. Not the vendor's code.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace EsaWizard.Controls
{
    /// <summary>Wizard: shows one page at a time with the buttons "&lt; Indietro", "Avanti &gt;"/"Fine", "Annulla".</summary>
    public class Wizard : UserControl
    {
        public delegate void BeforeSwitchPagesEventHandler(object sender, BeforeSwitchPagesEventArgs e);
        public delegate void AfterSwitchPagesEventHandler(object sender, AfterSwitchPagesEventArgs e);

        public class AfterSwitchPagesEventArgs : EventArgs
        {
            protected int oldIndex, newIndex;
            public AfterSwitchPagesEventArgs(int oldIndex, int newIndex) { this.oldIndex = oldIndex; this.newIndex = newIndex; }
            public int OldIndex { get { return oldIndex; } }
            public int NewIndex { get { return newIndex; } }
        }

        public class BeforeSwitchPagesEventArgs : AfterSwitchPagesEventArgs
        {
            public BeforeSwitchPagesEventArgs(int oldIndex, int newIndex) : base(oldIndex, newIndex) { }
            public bool Cancel { get; set; }
            public new int NewIndex { get { return newIndex; } set { newIndex = value; } }
        }

        /// <summary>The wizard's pages; adding a page also makes it a child control of the wizard.</summary>
        public class WizardPagesCollection : Collection<WizardPage>
        {
            private readonly Wizard owner;
            internal WizardPagesCollection(Wizard owner) { this.owner = owner; }

            public void AddRange(WizardPage[] pages)
            {
                foreach (WizardPage page in pages) Add(page);
            }

            protected override void InsertItem(int index, WizardPage item)
            {
                base.InsertItem(index, item);
                owner.PageAdded(item);
            }

            protected override void SetItem(int index, WizardPage item)
            {
                base.SetItem(index, item);
                owner.PageAdded(item);
            }

            protected override void RemoveItem(int index)
            {
                WizardPage page = this[index];
                base.RemoveItem(index);
                owner.PageRemoved(page);
            }

            protected override void ClearItems()
            {
                WizardPage[] pages = new WizardPage[Count];
                CopyTo(pages, 0);
                base.ClearItems();
                foreach (WizardPage page in pages) owner.PageRemoved(page);
            }
        }

        public const int ButtonBarHeight = 48;

        private readonly WizardPagesCollection pages;
        private readonly Panel buttonBar = new Panel();
        private readonly Button buttonBack = new Button();
        private readonly Button buttonNext = new Button();
        private readonly Button buttonCancel = new Button();
        private WizardPage currentPage;
        private Image headerImage;
        private Image welcomeImage;

        public event BeforeSwitchPagesEventHandler BeforeSwitchPages;
        public event AfterSwitchPagesEventHandler AfterSwitchPages;
        public event EventHandler Finish;

        public Wizard()
        {
            pages = new WizardPagesCollection(this);
            Size = new Size(500, 360);

            buttonBack.Text = "< Indietro";
            buttonNext.Text = "Avanti >";
            buttonCancel.Text = "Annulla";
            Button[] buttons = { buttonBack, buttonNext, buttonCancel };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Size = new Size(75, 23);
                buttons[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
                buttons[i].UseVisualStyleBackColor = true;
                buttonBar.Controls.Add(buttons[i]);
            }
            buttonBack.Click += delegate { Back(); };
            buttonNext.Click += delegate { Next(); };
            buttonCancel.Click += delegate { Form form = FindForm(); if (form != null) form.Close(); };

            buttonBar.Dock = DockStyle.Bottom;
            buttonBar.Height = ButtonBarHeight;
            buttonBar.Paint += (s, e) => ControlPaint.DrawBorder3D(e.Graphics, 0, 0, buttonBar.Width, 2, Border3DStyle.Etched, Border3DSide.Top);
            buttonBar.Resize += delegate { LayoutButtons(); };
            Controls.Add(buttonBar);
            LayoutButtons();
            UpdateButtons();
        }

        public WizardPagesCollection Pages { get { return pages; } }

        /// <summary>Index of the page shown (-1 when there are none).</summary>
        public int SelectedIndex { get { return currentPage == null ? -1 : pages.IndexOf(currentPage); } }
        public WizardPage SelectedPage { get { return currentPage; } }

        public bool NextEnabled { get { return buttonNext.Enabled; } set { buttonNext.Enabled = value; } }
        public bool BackEnabled { get { return buttonBack.Enabled; } set { buttonBack.Enabled = value; } }
        public bool CancelEnabled { get { return buttonCancel.Enabled; } set { buttonCancel.Enabled = value; } }

        public Image HeaderImage { get { return headerImage; } set { headerImage = value; RepaintPages(); } }
        public Image WelcomeImage { get { return welcomeImage; } set { welcomeImage = value; RepaintPages(); } }

        /// <summary>Goes to the next page; on the last page raises Finish and closes the form.</summary>
        public void Next()
        {
            int index = SelectedIndex;
            if (index < 0) return;
            if (index >= pages.Count - 1)
            {
                OnFinish(EventArgs.Empty);
                Form form = FindForm();
                if (form != null) form.Close();
                return;
            }
            SwitchPages(index, index + 1);
        }

        /// <summary>Goes to the previous page.</summary>
        public void Back()
        {
            int index = SelectedIndex;
            if (index <= 0) return;
            SwitchPages(index, index - 1);
        }

        private void SwitchPages(int oldIndex, int newIndex)
        {
            BeforeSwitchPagesEventArgs before = new BeforeSwitchPagesEventArgs(oldIndex, newIndex);
            OnBeforeSwitchPages(before);
            if (before.Cancel || before.NewIndex < 0 || before.NewIndex >= pages.Count) return;
            // the new page is current before AfterSwitchPages: its handlers may call Next()/Back() again
            ActivatePage(pages[before.NewIndex]);
            OnAfterSwitchPages(new AfterSwitchPagesEventArgs(oldIndex, before.NewIndex));
        }

        protected virtual void OnBeforeSwitchPages(BeforeSwitchPagesEventArgs e)
        {
            if (BeforeSwitchPages != null) BeforeSwitchPages(this, e);
        }

        protected virtual void OnAfterSwitchPages(AfterSwitchPagesEventArgs e)
        {
            if (AfterSwitchPages != null) AfterSwitchPages(this, e);
        }

        protected virtual void OnFinish(EventArgs e)
        {
            if (Finish != null) Finish(this, e);
        }

        private void ActivatePage(WizardPage page)
        {
            WizardPage previous = currentPage;
            currentPage = page;
            if (page != null)
            {
                page.Visible = true;
                page.BringToFront();
            }
            if (previous != null && previous != page) previous.Visible = false;
            NextEnabled = true;
            BackEnabled = SelectedIndex > 0;
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            buttonNext.Text = SelectedIndex >= 0 && SelectedIndex == pages.Count - 1 ? "Fine" : "Avanti >";
            if (currentPage == null) BackEnabled = NextEnabled = false;
        }

        private void LayoutButtons()
        {
            int right = buttonBar.Width - 12;
            buttonCancel.Location = new Point(right - 75, 12);
            buttonNext.Location = new Point(right - 75 - 12 - 75, 12);
            buttonBack.Location = new Point(right - 75 - 12 - 150, 12);
        }

        private void RepaintPages()
        {
            foreach (Control control in Controls)
                if (control is WizardPage) control.Invalidate();
        }

        internal void PageAdded(WizardPage page)
        {
            if (page.Parent != this) Controls.Add(page); // OnControlAdded docks and hides it
            if (currentPage == null) ActivatePage(page);
            else UpdateButtons();
        }

        internal void PageRemoved(WizardPage page)
        {
            if (page == currentPage)
            {
                page.Visible = false;
                currentPage = null;
                if (pages.Count > 0) ActivatePage(pages[0]);
            }
            UpdateButtons();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is WizardPage)
            {
                e.Control.Dock = DockStyle.Fill;
                e.Control.Visible = e.Control == currentPage;
                buttonBar.SendToBack(); // docked first: the pages fill what is left above the buttons
            }
        }
    }
}
