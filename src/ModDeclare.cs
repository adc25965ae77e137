/*
 * Shows a window with three Nevron list boxes and a text area below them: states on the left,
 * family themes on the right, and in the middle the remedies that match the chosen state and
 * family. Hovering over a list item puts a header and a description into the text area.
 * AwakeFromNib builds the lists, loads the font and reads the whole Remedies table into dt/dv.
 * Picking a state or family rebuilds the shared sql filter and refills the remedy list. Picking a
 * remedy sends one link through ModDeclare.lngPos to ModMain.MatMedLink.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Mono.Data.Sqlite;
using System.Data;
using System.Data.Common;
using Nevron.Nov.DataStructures;
using Nevron.Nov.Dom;
using Nevron.Nov.Mac;
using Nevron.Nov.Text;
using Nevron.Nov.UI;

namespace GalroVex
{
	/// <summary>
	/// Registered under the Objective-C name frmInsight. The constructors below only chain to the
	/// base class, so all widget and data setup waits until AwakeFromNib.
	/// </summary>
	[Register("frmInsight")]
	public class FrmInsight : NSWindow
	{
		/// <summary>
		/// dtF/dvF hold the FamilyThemes rows, dtS/dvS hold the States rows, and dt/dv hold the
		/// Remedies rows. The views stay alive after loading so that the hover lookups can sort and
		/// Find in them.
		/// </summary>
		private DataTable dtF;
		private DataTable dtS;
		private DataTable dt;
		private DataView dvF;
		private DataView dvS;
		private DataView dv;
		/// <summary>
		/// Current remedy row filter built by FamStateSelected. FillDataView applies it, and
		/// LstRemedySelection_Selected puts it back after its own temporary filter.
		/// </summary>
		private string sql;

        internal ModDeclare.MyFont fntInsight;

        private NListBox lstFamily;
        private NListBox lstState;
        private NListBox lstRemedy;
        private NSTextField picTooltip;
        private NSTextField picTooltipHdr;
        private NNovWidgetHost nhMM1;
        private NNovWidgetHost nhMM2;
        private NNovWidgetHost nhMM3;

        /// <summary>
        /// Name of the Remedies column that LoadRemedyInformation reads for the description.
        /// AwakeFromNib switches it when the language number is 2.
        /// </summary>
        private string lSensation = "Sensation";

        #region Constructors

        // Called when created from unmanaged code
        public FrmInsight(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public FrmInsight(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Returning true lets the window take key events, so KeyDown can close it.
		/// </summary>
		public override bool AcceptsFirstResponder()
        {
            return true;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The delegate saves the font and stops the modal session when the window closes.
            Delegate = new InsightDelegate();

            // KeyView covers the whole content view and handles the close keys when it has focus.
            // It is added first, so the list hosts added later lie above it.
            var keyView = new KeyView { Frame = new CGRect(0, 0, Frame.Width, Frame.Height) };
            ContentView.AddSubview(keyView);

            NWidget stContent = CreateStateContent();
            // Cocoa frames start at the bottom left. The state list spans x 4–236 and the family
            // list spans x 484–716, both from y 120 up to y 480. The remedy list below sits
            // between them at x 244–476, from y 190 up to the same top (190 + 290 = 480).
            CGRect r = new CGRect(4, 120, 232, 360);
            nhMM1 = new NNovWidgetHost(stContent) { Frame = r, AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable };
            ContentView.AddSubview(nhMM1);

            NWidget fawContent = CreateFamilyContent();
            r = new CGRect(484, 120, 232, 360);
            nhMM2 = new NNovWidgetHost(fawContent) { Frame = r, AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable };
            ContentView.AddSubview(nhMM2);

            NWidget rnContent = CreateRemedyContent();
            r = new CGRect(244, 190, 232, 290);
            nhMM3 = new NNovWidgetHost(rnContent) { Frame = r, AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable };
            ContentView.AddSubview(nhMM3);

            // The font must be loaded here, before the text fields and list fonts below read
            // fntInsight.Name and fntInsight.Size.
            ModLoadSave.LoadFontSettings("Insights", ModDeclare.nFontSize[0], ref fntInsight);

            // The description body uses 90% of the font size (size 14 gives 12.6) and fills y
            // 4–84.
            picTooltip = new NSTextField { Editable = false, Font = NSFont.FromFontName(fntInsight.Name, fntInsight.Size * 0.9f), Frame = new CGRect(4, 4, 712, 80), Hidden = false };
            ContentView.AddSubview(picTooltip);
            
            // The header sits directly on top of the body at y 84 and is twice the font size tall
            // (size 14 gives 28 points).
            picTooltipHdr = new NSTextField { Editable = false, Font = NSFont.FromFontName(fntInsight.Name, fntInsight.Size), Frame = new CGRect(4, 84, 712, fntInsight.Size * 2), Hidden = false };
            ContentView.AddSubview(picTooltipHdr);

            ModMain.SetLocalText(this);
            // With language number 2, remedy descriptions come from GermanSensation instead of
            // Sensation.
            if (ModDeclare.nLangNum == 2)
            {
                lSensation = "GermanSensation";
            }
            // lstState, lstFamily and lstRemedy were set by the Create*Content calls above, so
            // they are not null at this point.
            lstState.Font = new Nevron.Nov.Graphics.NFont(fntInsight.Name, fntInsight.Size);
            lstState.BackgroundFill = new Nevron.Nov.Graphics.NColorFill(Nevron.Nov.Graphics.ENNamedColor.Linen);
            lstFamily.Font = new Nevron.Nov.Graphics.NFont(fntInsight.Name, fntInsight.Size);
            lstFamily.BackgroundFill = new Nevron.Nov.Graphics.NColorFill(Nevron.Nov.Graphics.ENNamedColor.Ivory);
            lstRemedy.Font = new Nevron.Nov.Graphics.NFont(fntInsight.Name, fntInsight.Size);
            lstRemedy.BackgroundFill = new Nevron.Nov.Graphics.NColorFill(Nevron.Nov.Graphics.ENNamedColor.Pink);

            // The whole Remedies table is loaded once, in lower-case abbreviation order. The
            // shared static command and adapter are replaced on every load in this class.
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Remedies Order by Lower(Abbreviation);", ModDeclare.SQLiteConnection1);
            dt = new DataTable();
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            // No selection has been made yet, so sql has not been built by FamStateSelected at
            // this point.
            dv = new DataView(dt) { RowFilter = sql };
        }

        /// <summary>
        /// Closing the window also runs InsightDelegate.WillClose.
        /// </summary>
        private void BEsc_Activated(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Creates the state list box and binds it to the BookChap nodes from LoadStatesData.
        /// StateNameDataBinding_CreateItemNode turns each node into a list item with a hover
        /// handler.
        /// </summary>
        internal NWidget CreateStateContent()
        {
            var stageNodes = LoadStatesData();

            lstState = new NListBox();

            // The family list uses the same handler, so a change in either list rebuilds the
            // combined filter.
            lstState.Selection.Selected += Selection_Selected;

            var dataBinding = new NNodeCollectionDataBinding<NListBoxItemCollection, NListBoxItem, BookChap>();
            lstState.Items.SetDataBinding(dataBinding);
            dataBinding.DataSource = stageNodes;
            // The handler is attached before RebuildTarget so that the items it creates already
            // have their MouseIn handlers.
            dataBinding.CreateItemNode += StateNameDataBinding_CreateItemNode;
            dataBinding.RebuildTarget();

            return lstState;
        }

        /// <summary>
        /// Fills dtS/dvS from States. Each row with a non-null display text (the column named by
        /// ModDeclare.sStateTypeText) becomes a node. Its StateType value becomes the ChapCode that
        /// FamStateSelected uses in "StateType=n"; rows with a null display text are skipped.
        /// </summary>
        private NList<BookChap> LoadStatesData()
        {
            var stageNodes = new NList<BookChap>();

            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM States;", ModDeclare.SQLiteConnection1);
            dtS = new DataTable();
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dtS);
            dvS = new DataView(dtS);

            if (dvS.Count > 0)
            {
                for (int i = 0; i < dvS.Count; i++)
                {
                    if ((!Convert.IsDBNull(dvS[i][ModDeclare.sStateTypeText])))
                    {
                        stageNodes.Add(new BookChap(dvS[i][ModDeclare.sStateTypeText].ToString(), Convert.ToInt32(dvS[i]["StateType"])));
                    }

                }
            }

            return stageNodes;
        }

        /// <summary>
        /// Describes the hovered family. It looks up s as an exact family name in dvF. On a match
        /// it shows the name plus a localized word, with the Sensation text as the body, or the
        /// name again if that text is blank. With no match, both fields are cleared. With an empty
        /// s, the header is cleared and the body is hidden. Exceptions are shown as a message.
        /// </summary>
        private void LoadFamilyInformation(string s)
        {
            int iRow = 0;
            try
            {
                if (s.Length > 0)
                {
                    // DataView.Find searches on the sort key, so the view must be sorted by the
                    // family name column first.
                    dvF.Sort = ModDeclare.sFamilyName;
                    iRow = dvF.Find(s);

                    if (iRow > -1)
                    {
                        if (Convert.ToString(ModMain.NulltoBlank(dvF[iRow][ModDeclare.sSensation])).Length > 0)
                        {
                            picTooltipHdr.StringValue = dvF[iRow][ModDeclare.sFamilyName] + " " + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode158_str);
                            picTooltip.StringValue = dvF[iRow][ModDeclare.sSensation].ToString();
                        }
                        else
                        {
                            picTooltipHdr.StringValue = dvF[iRow][ModDeclare.sFamilyName] + " " + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode158_str);
                            picTooltip.StringValue = dvF[iRow][ModDeclare.sFamilyName].ToString();
                        }
                    }
                    else
                    {
                        picTooltipHdr.StringValue = "";
                        picTooltip.StringValue = "";

                    }
                }
                else
                {
                    picTooltipHdr.StringValue = "";
                    picTooltip.Hidden = true;
                }
            }
            catch (Exception e)
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("Loading Insight family information") + Environment.NewLine + e.Message);
            }
        }

        /// <summary>
        /// Same as CreateStateContent, but for FamilyThemes, with FNode_MouseIn as the hover
        /// handler.
        /// </summary>
        internal NWidget CreateFamilyContent()
        {
            var stageNodes = LoadFamilyData();

            lstFamily = new NListBox();
                        
            lstFamily.Selection.Selected += Selection_Selected;

            var dataBinding = new NNodeCollectionDataBinding<NListBoxItemCollection, NListBoxItem, BookChap>();
            lstFamily.Items.SetDataBinding(dataBinding);
            dataBinding.DataSource = stageNodes;
            dataBinding.CreateItemNode += FamilyNameDataBinding_CreateItemNode;
            dataBinding.RebuildTarget();

            return lstFamily;
        }

        /// <summary>
        /// Key code 53 is Escape; Command with key code 13 also closes. KeyView does the same check
        /// when it has focus.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            if ((theEvent.KeyCode == 53) || (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask) && theEvent.KeyCode == 13))
            {
                Close();
            }
        }

        /// <summary>
        /// Fills dtF/dvF from FamilyThemes and skips rows with a null name. FamilyID becomes the
        /// ChapCode that FamStateSelected uses in "FamilyTheme=n".
        /// </summary>
        private NList<BookChap> LoadFamilyData()
        {
            var stageNodes = new NList<BookChap>();

            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM FamilyThemes;", ModDeclare.SQLiteConnection1);
            dtF = new DataTable();
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dtF);
            dvF = new DataView(dtF);

            if (dvF.Count > 0)
            {
                for (int i = 0; i < dvF.Count; i++)
                {
                    if (!Convert.IsDBNull(dvF[i][ModDeclare.sFamilyName]))
                    {
                        stageNodes.Add(new BookChap(dvF[i][ModDeclare.sFamilyName].ToString(), Convert.ToInt32(dvF[i]["FamilyID"])));
                    }
                }
            }

            return stageNodes;
        }

        /// <summary>
        /// The remedy list starts empty. FillDataView later binds a new data source to it each time
        /// a state or family is picked.
        /// </summary>
        internal NWidget CreateRemedyContent()
        {
            var stageNodes = new NList<BookChap>();

            lstRemedy = new NListBox();

            lstRemedy.Selection.Selected += LstRemedySelection_Selected;

            var dataBinding = new NNodeCollectionDataBinding<NListBoxItemCollection, NListBoxItem, BookChap>();
            lstRemedy.Items.SetDataBinding(dataBinding);
            dataBinding.DataSource = stageNodes;
            dataBinding.CreateItemNode += RemedyNameDataBinding_CreateItemNode;
            dataBinding.RebuildTarget();

            return lstRemedy;
        }

        /// <summary>
        /// Which item was picked is not needed here, because FamStateSelected reads the current
        /// selection of both lists.
        /// </summary>
        private void Selection_Selected(NSelectEventArgs<NListBoxItem> args)
        {
            var chapter = NNodeCollectionDataBinding<NListBoxItemCollection, NListBoxItem, BookChap>.GetDataBoundItem(args.Item.OwnerListBox.Selection.FirstSelected);

            FamStateSelected();
        }

        /// <summary>
        /// Picking a remedy clears the shared link list and position. It then adds one RxHyperLink
        /// for the remedy and asks ModMain.MatMedLink to follow it. Errors are shown as a message
        /// rather than thrown.
        /// </summary>
        private void LstRemedySelection_Selected(NSelectEventArgs<NListBoxItem> args)
        {
            try
            {
                if (lstRemedy.Selection.FirstSelected != null)
                {
                    var chapter = NNodeCollectionDataBinding<NListBoxItemCollection, NListBoxItem, BookChap>.GetDataBoundItem(lstRemedy.Selection.FirstSelected);

                    ModDeclare.lngPosMM = 0;
                    ModDeclare.lngPos.Clear();
                    if(chapter != null)
                    {
                        int nChapCode = chapter.ChapCode;
                        string cKey = chapter.Name;
                        string dKey = "";
                        string s = "";

                        // A temporary filter on the shared view finds the remedy by abbreviation.
                        // Any single quote is doubled so that it stays inside the quoted filter
                        // literal. The item text went through ModMain.UpperLower, so a match
                        // depends on the table's comparison rules.
                        dv.RowFilter = "Abbreviation='" + cKey?.Replace("'", "''") + "'";
                        if (dv.Count > 0)
                        {
                            // dKey stays empty when no row matches. Otherwise it takes the value
                            // in column index 1 of the first matching row.
                            dKey = dv[0][1].ToString();
                        }
                        // The filter must be put back, because the same view feeds FillDataView
                        // and the remedy hover lookups.
                        dv.RowFilter = sql;

                        // The link gets a zero rectangle, an empty text s, the remedy number as
                        // its code and the item text.
                        ModDeclare.lngPos.Add(new RxHyperLink(new CGRect(0, 0, 0, 0), 0, dKey, s, nChapCode, 0, cKey));

                        ModMain.MatMedLink(true);
                    }
                }
            }
            catch (Exception e)
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("Insight information") + Environment.NewLine + e.Message);
            }
        }

        /// <summary>
        /// Each item shows the node's Name and gets a hover handler. The three CreateItemNode
        /// handlers differ only in which hover handler they attach.
        /// </summary>
        private void StateNameDataBinding_CreateItemNode(NCreateItemNodeEventArgs<NListBoxItem, BookChap> args)
        {
            var chapter = args.Item;

            args.Node = new NListBoxItem(chapter.Name);

            args.Node.MouseIn += SNode_MouseIn;
        }

        private void FamilyNameDataBinding_CreateItemNode(NCreateItemNodeEventArgs<NListBoxItem, BookChap> args)
        {
            var chapter = args.Item;

            args.Node = new NListBoxItem(chapter.Name);

            args.Node.MouseIn += FNode_MouseIn;
        }

        private void RemedyNameDataBinding_CreateItemNode(NCreateItemNodeEventArgs<NListBoxItem, BookChap> args)
        {
            var chapter = args.Item;

            args.Node = new NListBoxItem(chapter.Name);

            args.Node.MouseIn += RNode_MouseIn;
        }

        /// <summary>
        /// The mouse target can be the list item itself or the label inside it, and both carry the
        /// item text. Any other target gives an empty string, which makes LoadFamilyInformation
        /// clear the header and hide the body.
        /// </summary>
        private void FNode_MouseIn(NMouseOverChangeEventArgs arg)
        {
            string s = "";

            switch (((NMouseTargetChangeEventArgs)arg).NewTarget.GetType().ToString())
            {
                case "Nevron.Nov.UI.NListBoxItem":
                    s = ((NListBoxItem)((NMouseTargetChangeEventArgs)arg).NewTarget).Text;
                    break;
                case "Nevron.Nov.UI.NLabel":
                    s = ((NLabel)((NMouseTargetChangeEventArgs)arg).NewTarget).Text;
                    break;
                default:
                    s = "";
                    break;
            }

            LoadFamilyInformation(s);
        }

        /// <summary>
        /// Same target check as FNode_MouseIn. Other targets pass an empty string, which matches no
        /// state and clears both fields.
        /// </summary>
        private void SNode_MouseIn(NMouseOverChangeEventArgs arg)
        {
            string s = "";

            switch (((NMouseTargetChangeEventArgs)arg).NewTarget.GetType().ToString())
            {
                case "Nevron.Nov.UI.NListBoxItem":
                    s = ((NListBoxItem)((NMouseTargetChangeEventArgs)arg).NewTarget).Text;
                    break;
                case "Nevron.Nov.UI.NLabel":
                    s = ((NLabel)((NMouseTargetChangeEventArgs)arg).NewTarget).Text;
                    break;
                default:
                    s = "";
                    break;
            }

            LoadStateInformation(s);
        }

        /// <summary>
        /// The default case leaves s empty, so the lookup in LoadRemedyInformation finds nothing
        /// and clears the text.
        /// </summary>
        private void RNode_MouseIn(NMouseOverChangeEventArgs arg)
        {
            string s = "";

            switch (((NMouseTargetChangeEventArgs)arg).NewTarget.GetType().ToString())
            {
                case "Nevron.Nov.UI.NListBoxItem":
                    s = ((NListBoxItem)((NMouseTargetChangeEventArgs)arg).NewTarget).Text;
                    break;
                case "Nevron.Nov.UI.NLabel":
                    s = ((NLabel)((NMouseTargetChangeEventArgs)arg).NewTarget).Text;
                    break;
                default:
                    break;
            }

            LoadRemedyInformation(s);
        }

        /// <summary>
        /// Builds the remedy filter from both lists. With family 3 and state 5 it is "FamilyTheme=3
        /// AND StateType=5". With only state 5 it is "StateType=5". With neither it is empty, so
        /// FillDataView lists every remedy.
        /// </summary>
        internal void FamStateSelected()
        {
            sql = "";

            if (lstFamily.Selection.FirstSelected != null)
            {
                var chapter = NNodeCollectionDataBinding<NListBoxItemCollection, NListBoxItem, BookChap>.GetDataBoundItem(lstFamily.Selection.FirstSelected);
                sql += "FamilyTheme=" + chapter.ChapCode.ToString();
            }
            
            if (lstState.Selection.FirstSelected != null)
            {
                var chapter = NNodeCollectionDataBinding<NListBoxItemCollection, NListBoxItem, BookChap>.GetDataBoundItem(lstState.Selection.FirstSelected);
                if (sql.Length > 0) { sql += " AND "; }
                sql += "StateType=" + chapter.ChapCode.ToString();
            }
            
            FillDataView();
        }

        /// <summary>
        /// Describes the hovered remedy. It searches dv, which is still under the current filter,
        /// so only listed remedies are found. The header is the abbreviation plus " Vital
        /// Sensation". The body is the lSensation column, or Long_Name if that is blank. With no
        /// match, both fields are cleared.
        /// </summary>
        private void LoadRemedyInformation(string s)
        {
            int iRow = 0;
            try
            {
                // Find needs the view sorted by Abbreviation; FillDataView leaves it sorted the
                // same way.
                dv.Sort = "Abbreviation";
                iRow = dv.Find(s);

                if(iRow > -1)
                {
                    try
                    {
                        if (Convert.ToString(ModMain.NulltoBlank(dv[iRow][lSensation])).Length > 0)
                        {
                            picTooltipHdr.StringValue = dv[iRow]["Abbreviation"] + " Vital Sensation";
                            picTooltip.StringValue = ModMain.NulltoBlank(dv[iRow][lSensation]);
                        }
                        else
                        {
                            picTooltipHdr.StringValue = dv[iRow]["Abbreviation"] + " Vital Sensation";
                            picTooltip.StringValue = ModMain.NulltoBlank(dv[iRow]["Long_Name"]);
                        }

                    }
                    catch
                    {
                        if (!Convert.IsDBNull(dv[iRow][lSensation]))
                        {
                            picTooltipHdr.StringValue = dv[iRow]["Abbreviation"] + " Vital Sensation";
                            picTooltip.StringValue = ModMain.NulltoBlank(dv[iRow][lSensation]);
                        }
                        else
                        {
                            picTooltipHdr.StringValue = dv[iRow]["Abbreviation"] + " Vital Sensation";
                            picTooltip.StringValue = ModMain.NulltoBlank(dv[iRow]["Long_Name"]);
                        }
                    }
                }
                else
                {
                    picTooltipHdr.StringValue = "";
                    picTooltip.StringValue = "";
                }
            }
            catch(Exception e)
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("Loading Insight remedy information") + Environment.NewLine + e.Message);
            }
        }

        /// <summary>
        /// Same pattern as LoadFamilyInformation, but over dvS keyed by the state text column, with
        /// the description column as the body. Here an empty or unknown s clears both fields
        /// instead of hiding the body.
        /// </summary>
        private void LoadStateInformation(string s)
        {
            int iRow = 0;
            try
            {
                dvS.Sort = ModDeclare.sStateTypeText;
                iRow = dvS.Find(s);

                if(iRow > -1)
                {
                    if (Convert.ToString(ModMain.NulltoBlank(dvS[iRow][ModDeclare.sDescription])).Length > 0)
                    {
                        picTooltipHdr.StringValue = dvS[iRow][ModDeclare.sStateTypeText] + " " + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode158_str);
                        picTooltip.StringValue = dvS[iRow][ModDeclare.sDescription].ToString();
                    }
                    else
                    {
                        picTooltipHdr.StringValue = dvS[iRow][ModDeclare.sStateTypeText] + " " + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode158_str);
                        picTooltip.StringValue = dvS[iRow][ModDeclare.sStateTypeText].ToString();
                    }
                }
                else
                {
                    picTooltipHdr.StringValue = "";
                    picTooltip.StringValue = "";
                }
            }
            catch(Exception e)
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("Loading Insight state information") + Environment.NewLine + e.Message);
            }
        }

        /// <summary>
        /// Applies sql to dv and sorts by abbreviation. It then turns each row into a node whose
        /// text is the abbreviation passed through UpperLower and whose code is Remedy_Number. If
        /// the loop fails, the error is shown and the nodes collected so far are still bound.
        /// </summary>
        private void FillDataView()
        {
            int i = 0;
            string s = null;
            var stageNodes = new NList<BookChap>();

            try
            {
                dv.RowFilter = sql;
                dv.Sort = "Abbreviation";
                if (dv.Count > 0)
                {
                    for (i = 0; i < dv.Count; i++)
                    {
                        s = ModMain.UpperLower(dv[i]["Abbreviation"].ToString());
                        stageNodes.Add(new BookChap(s, Convert.ToInt32(dv[i]["Remedy_Number"])));
                    }
                }
            }
            catch (Exception e)
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("Loading Insight information") + Environment.NewLine + e.Message);
            }

            // A new binding replaces the old one on every call, so the list always shows only the
            // current filter result.
            var dataBinding = new NNodeCollectionDataBinding<NListBoxItemCollection, NListBoxItem, BookChap>();
            lstRemedy.Items.SetDataBinding(dataBinding);
            dataBinding.DataSource = stageNodes;
            dataBinding.CreateItemNode += RemedyNameDataBinding_CreateItemNode;
            dataBinding.RebuildTarget();
        }

        #endregion
    }

    /// <summary>
    /// On close, the current font is saved under "Insights" and the application's modal session is
    /// stopped. notification.Object is cast to FrmInsight, so this delegate only fits that window.
    /// </summary>
    internal class InsightDelegate : NSWindowDelegate
    {
        public override void WillClose(NSNotification notification)
        {
            ModLoadSave.SaveFontSettings("Insights", ((FrmInsight)notification.Object).fntInsight);

            NSApplication.SharedApplication.StopModal();
        }
    }

    /// <summary>
    /// Handles the close keys when this view has focus. Escape closes on key down. Command with key
    /// code 13 closes on both key down and key up. The return after the Escape close keeps the
    /// second check from running.
    /// </summary>
    internal class KeyView : NSView
    {
        public override bool AcceptsFirstResponder()
        {
            return true;
        }
        public override void KeyDown(NSEvent theEvent)
        {
            if (theEvent.KeyCode == 53)
            {
                Window.Close();
                return;
            }

            if (theEvent.KeyCode == 13 && theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask))
            {
                Window.Close();
            }
        }

        public override void KeyUp(NSEvent theEvent)
        {
            if (theEvent.KeyCode == 13 && theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask))
            {
                Window.Close();
            }
        }
    }

    /// <summary>
    /// The parameterless constructor loads the window nib named frmInsight. Window returns the base
    /// window cast to FrmInsight.
    /// </summary>
    [Register("frmInsightController")]
    public class frmInsightController : NSWindowController
    {
        public frmInsightController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public frmInsightController(NSCoder coder) : base(coder)
        {
        }

        public frmInsightController() : base("frmInsight")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        public new FrmInsight Window
        {
            get { return (FrmInsight)base.Window; }
        }
    }
}
