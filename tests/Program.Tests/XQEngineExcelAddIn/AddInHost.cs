using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using Program.Tests.DAQEngineComm;
using XQEngineExcelAddIn;
using Xunit;

namespace Program.Tests.XQEngineExcelAddIn
{
    /// <summary>
    /// Loads the add-in into the spreadsheet stand-in as the host does, with the engine stand-in
    /// running, and drives its dialogs: a button click runs on its own UI thread while a timer on
    /// that thread performs the steps one after another.
    /// </summary>
    public class AddInHost
    {
        public readonly Microsoft.Office.Interop.Excel.Application App = new Microsoft.Office.Interop.Excel.Application();
        public readonly ThisAddIn AddIn;
        public readonly RibbonBase Ribbon;

        public AddInHost()
        {
            EngineHost.Start();
            AddIn = new ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(), App);
            AddIn.Startup();
            Assert.True(AddIn.Init(true));
            Assert.True(EngineHost.WaitUntil(() => global::DAQEngineComm.DAQEngineCommMgr.instance.GetMainGroup(1) != null, 15000));
            Ribbon = AddIn.CreateRibbonObjects()[0];
            Ribbon.OnLoad();
        }

        public RibbonButton Button(string sName)
        {
            return Ribbon.Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items).OfType<RibbonButton>().Single(b => b.Name == sName);
        }

        /// <summary>Formula or value of a cell of sheet nSheet (1-based).</summary>
        public string Cell(int nSheet, int nRow, int nCol)
        {
            object value = ((Range)App.Worksheets[nSheet].Cells[nRow, nCol]).Value2;
            return value == null ? null : value.ToString();
        }

        /// <summary>Presses the ribbon button and runs the steps against the dialog it opens.</summary>
        public void Click(string sButton, params Func<bool>[] steps)
        {
            Exception error = null;
            int nDone = 0;
            Thread ui = new Thread(() =>
            {
                dynamic timer = Activator.CreateInstance(Swf.GetType("System.Windows.Forms.Timer"));
                timer.Interval = 100;
                EventHandler tick = (s, e) =>
                {
                    if (error != null)
                        return;
                    try
                    {
                        while (nDone < steps.Length && steps[nDone]())
                            nDone++;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        foreach (dynamic f in OpenForms())
                            f.Close();
                    }
                };
                ((object)timer).GetType().GetEvent("Tick").AddEventHandler((object)timer, tick);
                timer.Start();
                Button(sButton).PerformClick();
                timer.Stop();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            bool bEnded = ui.Join(60000);
            if (error != null)
                throw new Exception("dialog step " + nDone + " failed", error);
            if (!bEnded)
            {
                foreach (dynamic f in OpenForms())
                    f.BeginInvoke((Action)(() => f.Close()));
                Assert.Fail("dialog still open at step " + nDone);
            }
            Assert.Equal(steps.Length, nDone);
        }

        // The test project has no reference to System.Windows.Forms: its types are reached by
        // name and through dynamic.
        static readonly Assembly Swf = Type.GetType("System.Windows.Forms.Form, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089").Assembly;

        static object[] OpenForms()
        {
            object forms = Swf.GetType("System.Windows.Forms.Application").GetProperty("OpenForms").GetValue(null);
            return ((System.Collections.IEnumerable)forms).Cast<object>().ToArray();
        }

        /// <summary>The shown form of the given class, or null.</summary>
        public static dynamic Form(string sType)
        {
            return OpenForms().FirstOrDefault(f => f.GetType().Name == sType && ((dynamic)f).Visible);
        }

        public static dynamic Ctl(dynamic form, string sName)
        {
            return form.Controls.Find(sName, true)[0];
        }

        public static dynamic[] Items(dynamic form, string sListView)
        {
            return ((System.Collections.IEnumerable)Ctl(form, sListView).Items).Cast<object>().ToArray();
        }

        /// <summary>Selects the list items whose text is one of the given.</summary>
        public static void Select(object form, string sListView, params string[] texts)
        {
            foreach (dynamic item in Items(form, sListView))
                if (texts.Contains((string)item.Text))
                    item.Selected = true;
        }

        public static string[] ItemTexts(object form, string sListView)
        {
            return ((object[])Items(form, sListView)).Select(i => (string)((dynamic)i).Text).ToArray();
        }

        public static string[] Texts(System.Collections.IEnumerable items)
        {
            return items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        /// <summary>Runs a button's click handlers as a press of it does.</summary>
        public static void Press(dynamic form, string sButton)
        {
            object button = Ctl(form, sButton);
            MethodInfo onClick = Swf.GetType("System.Windows.Forms.Control").GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
            onClick.Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>A left click on the list item with the given text, as the mouse gives it.</summary>
        public static void ClickItem(object form, string sListView, string sText)
        {
            object view = Ctl(form, sListView);
            dynamic item = ((object[])Items(form, sListView)).First(i => ((dynamic)i).Text == sText);
            object args = Activator.CreateInstance(Swf.GetType("System.Windows.Forms.MouseEventArgs"),
                Enum.Parse(Swf.GetType("System.Windows.Forms.MouseButtons"), "Left"), 1, item.Bounds.X + 5, item.Bounds.Y + item.Bounds.Height / 2, 0);
            Swf.GetType("System.Windows.Forms.Control").GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new[] { args });
        }

        static object MessageBoxForm()
        {
            return OpenForms().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && ((dynamic)f).Visible);
        }

        /// <summary>Text of the message box on screen, or null when none is shown.</summary>
        public static string MessageBoxText()
        {
            object box = MessageBoxForm();
            if (box == null)
                return null;
            FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return text != null ? (string)text.GetValue(box) : ((dynamic)box).Text;
        }

        public static bool CloseMessageBox()
        {
            dynamic box = MessageBoxForm();
            if (box == null)
                return false;
            box.Close();
            return true;
        }
    }
}
