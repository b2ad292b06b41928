/*
 * Filters the in-memory QSO log into the on-screen list and drives the menu commands around that
 * list: one-field lookups when a zone, IOTA, lighthouse, prefix or Other entry box loses focus, a
 * multi-field search, a primary-key range filter, recall of the last contact and clearing of the
 * list. Matching records are copied into QSOListTemp.QSOlistTemp, which
 * MainWorker.ListCallsInTempList then renders into listView1; UpdateCountLabel runs after each
 * change so the count label follows listView1. Alert menu items store a numeric mode in
 * Variables.NewAlertSetting and call WSJTWorker.Reindex, while toggle items flip Variables flags
 * and mirror them in their check marks. SpotDXOnEntry builds a telnet "DX" spot line from the last
 * logged record. Award dialogs are shown modally with fileTimer paused until they close.
 */
using System;
using System.Windows.Forms;
using System.Speech.Synthesis;
using CefSharp;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace ZalleDor
{
  public partial class Form1 : Form
  {
    private void txtEntryCQZone_Leave(object sender, EventArgs e)
    {
      // The lookup is skipped when focus is moving to the log list, the log button, the menu, the
      // call box or the spot list, so clicking into those does not replace listView1's contents
      // first. The check compares control Name strings, so renaming any of these controls changes
      // which moves trigger a lookup. The count label is refreshed either way.
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        // SearchACLog fills listView1 with records matching the CQ zone text; the other Leave
        // handlers below follow the same pattern, each with its own field and SearchACLog method.
        SearchACLog.ListOnTabCQZone(txtEntryCQZone.Text, listView1);
      }
      // Runs even when the lookup was skipped, so the label always reflects whatever listView1
      // currently holds.
      UpdateCountLabel();
    }

    private void txtEntryITUz_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabITUZone(txtEntryITUz.Text, listView1);
      }
      UpdateCountLabel();
    }

    private void txtEntryIARUzone_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabIARUZone(txtEntryIARUzone.Text, listView1);
      }
      UpdateCountLabel();
    }

    private void txtEntryIOTA_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabIOTA(txtEntryIOTA.Text, listView1);
      }
      UpdateCountLabel();
    }

    private void txtEntryLightHouse_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1")  && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabLighthouse(txtEntryLightHouse.Text, listView1);
      }
      UpdateCountLabel();
    }

    private void txtEntryPrefix_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabPrefix(txtEntryPrefix.Text, listView1);
      }
      UpdateCountLabel();
    }

    private void txtEntryOther1_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabOther1(txtEntryOther1.Text, listView1);
      }

      UpdateCountLabel();
    }

    private void txtEntryOther2_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabOther2(txtEntryOther2.Text, listView1);
      }
      UpdateCountLabel();
    }

    private void txtEntryOther3_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabOther3(txtEntryOther3.Text, listView1);
      }

      UpdateCountLabel();
    }

    private void txtEntryOther5_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabOther5(txtEntryOther5.Text, listView1);
      }

      UpdateCountLabel();
    }

    private void txtEntryOther6_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabOther6(txtEntryOther6.Text, listView1);
      }

      UpdateCountLabel();
    }

    private void txtEntryOther7_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabOther7(txtEntryOther7.Text, listView1);
      }
      UpdateCountLabel();
    }

    private void txtEntryOther8_Leave(object sender, EventArgs e)
    {
      if ((this.ActiveControl.Name != "listView1") && (this.ActiveControl.Name != "btnLogContact")
                && (this.ActiveControl.Name != "menuStrip1")
                && (this.ActiveControl.Name != "txtEntryCall")
                && (this.ActiveControl.Name != "lvDXSpot"))
      {
        SearchACLog.ListOnTabOther8(txtEntryOther8.Text, listView1);
      }
      UpdateCountLabel();
    }

    private void searchToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Menu entry point; all filtering work is done in SearchMultipleCriteria.
      SearchMultipleCriteria();
    }

    /// <summary>
    /// Builds QSOListTemp.QSOlistTemp from every record in QSOList.QSOlist that passes all active
    /// filters, then lists it. A filter is active only when its control is visible and non-empty
    /// (or checked, for the QSL check boxes), so hidden or blank fields never exclude a record.
    /// Each test ends with continue, so the first failing test drops the record and later tests are
    /// not evaluated.
    /// </summary>
    private void SearchMultipleCriteria()
    {
      lblDialogue.Text = "Searching...";
      // Lets the form repaint so "Searching..." is visible before the loop blocks the UI thread.
      Application.DoEvents();

      // The previous result set is discarded; the temp list holds only this search's matches.
      QSOListTemp.QSOlistTemp.Clear();

      // While the rig is being polled, band, mode and frequency are filled from the radio rather
      // than typed, so they are blanked to keep them from restricting the search.
      if (RigInterface.PollingRig && !RigInterface.TemporarilyDisableRigInterface)
      {
        txtEntryBand.Text = "";
        txtEntryMode.Text = "";
        txtEntryFrequency.Text = "";
      }

      // Captured after the possible clearing above, so the band, mode and frequency filters below
      // see empty strings when the rig interface is active.
      string band = txtEntryBand.Text;
      string mode = txtEntryMode.Text;
      string frequency = txtEntryFrequency.Text;

      foreach (VariablesQSORecord qso in QSOList.QSOlist)
      {
        // Call is a substring match and, unlike the other text tests, is not upper-cased on either
        // side, so the case must match: "K1" matches "AK1XY" but "k1" does not. It is applied even
        // if the call box is hidden.
        if ((txtEntryCall.TextLength > 0) && (qso.fldCall.IndexOf(txtEntryCall.Text) == -1)) { continue; }

        if ((txtEntryAge.Visible == true) && (txtEntryAge.TextLength > 0) && (txtEntryAge.Text.ToUpper() != qso.fldAge.ToUpper())) { continue; }
        if ((txtEntryARCI.Visible == true) && (txtEntryARCI.TextLength > 0) && (txtEntryARCI.Text.ToUpper() != qso.fldARCI.ToUpper())) { continue; }

        if ((txtEntryBand.Visible == true) && (band.Length > 0) && (band.ToUpper() != qso.fldBand.ToUpper())) { continue; }
        if ((txtEntryCategory.Visible == true) && (txtEntryCategory.Text.Length > 0) && (txtEntryCategory.Text.ToUpper() != qso.fldCategory.ToUpper())) { continue; }
        if ((txtEntryCheck.Visible == true) && (txtEntryCheck.Text.Length > 0) && (txtEntryCheck.Text.ToUpper() != qso.fldCheck.ToUpper())) { continue; }
        if ((txtEntryClass.Visible == true) && (txtEntryClass.Text.Length > 0) && (txtEntryClass.Text.ToUpper() != qso.fldClass.ToUpper())) { continue; }
        // Comments use a case-insensitive substring test instead of equality, so any fragment of
        // the stored comment matches.
        if ((txtEntryComments.Visible == true) && (txtEntryComments.Text.Length > 0) && (qso.fldComments.ToUpper().IndexOf(txtEntryComments.Text.ToUpper()) == -1)) { continue; }
        if ((txtEntryContinent.Visible == true) && (txtEntryContinent.Text.Length > 0) && (txtEntryContinent.Text.ToUpper() != qso.fldContinent.ToUpper())) { continue; }
        if ((txtEntryCountryWorked.Visible == true) && (txtEntryCountryWorked.Text.Length > 0) && (txtEntryCountryWorked.Text.ToUpper() != qso.fldCountryWorked.ToUpper())) { continue; }
        if ((txtEntryCountyR.Visible == true) && (txtEntryCountyR.Text.Length > 0) && (txtEntryCountyR.Text.ToUpper() != qso.fldCountyR.ToUpper())) { continue; }
        if ((txtEntryCQZone.Visible == true) && (txtEntryCQZone.Text.Length > 0) && (txtEntryCQZone.Text.ToUpper() != qso.fldCQZone.ToUpper())) { continue; }

        // Both the entry and the stored date string are parsed; a record is dropped if either
        // fails to parse or the two DateTime values differ, so differently formatted but equal
        // dates still match.
        if ((txtEntryDate.Visible == true) && (txtEntryDate.Text.Length > 0))
        {
          DateTime d1 = DateTime.Now;
          DateTime d2 = DateTime.Now;
          bool b1 = DateTime.TryParse(txtEntryDate.Text, out d1);
          bool b2 = DateTime.TryParse(qso.fldDateStr, out d2);
          if ((!b1) || (!b2) || (d1 != d2)) { continue; }
        }

        if ((txtEntryFists.Visible == true) && (txtEntryFists.Text.Length > 0) && (txtEntryFists.Text.ToUpper() != qso.fldFists.ToUpper())) { continue; }
        if ((txtEntryFrequency.Visible == true) && (frequency.Length > 0) && (frequency.ToUpper() != qso.fldFrequency.ToUpper())) { continue; }
        // Grid must match at the start of the stored locator: entering "AB" keeps "AB12" but not
        // "CDAB".
        if ((txtEntryGrid.Visible == true) && (txtEntryGrid.Text.Length > 0) && (qso.fldGridR.ToUpper().IndexOf(txtEntryGrid.Text.ToUpper()) != 0)) { continue; }
        if ((txtEntryIARUzone.Visible == true) && (txtEntryIARUzone.Text.Length > 0) && (txtEntryIARUzone.Text.ToUpper() != qso.fldIARUZone.ToUpper())) { continue; }
        if ((txtEntryIOTA.Visible == true) && (txtEntryIOTA.Text.Length > 0) && (txtEntryIOTA.Text.ToUpper() != qso.fldIOTA.ToUpper())) { continue; }
        if ((txtEntryITUz.Visible == true) && (txtEntryITUz.Text.Length > 0) && (txtEntryITUz.Text.ToUpper() != qso.fldITUZone.ToUpper())) { continue; }
        if ((txtEntryLightHouse.Visible == true) && (txtEntryLightHouse.Text.Length > 0) && (txtEntryLightHouse.Text.ToUpper() != qso.fldLightHouse.ToUpper())) { continue; }
        if ((txtEntryMode.Visible == true) && (mode.Length > 0) && (mode.ToUpper() != qso.fldMode.ToUpper())) { continue; }
        if ((txtEntryNameR.Visible == true) && (txtEntryNameR.Text.Length > 0) && (txtEntryNameR.Text.ToUpper() != qso.fldNameR.ToUpper())) { continue; }

        if ((txtEntryOther1.Visible == true) && (txtEntryOther1.Text.Length > 0) && (txtEntryOther1.Text.ToUpper() != qso.fldOther1.ToUpper())) { continue; }
        if ((txtEntryOther2.Visible == true) && (txtEntryOther2.Text.Length > 0) && (txtEntryOther2.Text.ToUpper() != qso.fldOther2.ToUpper())) { continue; }
        if ((txtEntryOther3.Visible == true) && (txtEntryOther3.Text.Length > 0) && (txtEntryOther3.Text.ToUpper() != qso.fldOther3.ToUpper())) { continue; }
        if ((txtEntryOther4.Visible == true) && (txtEntryOther4.Text.Length > 0) && (txtEntryOther4.Text.ToUpper() != qso.fldOther4.ToUpper())) { continue; }
        if ((txtEntryOther5.Visible == true) && (txtEntryOther5.Text.Length > 0) && (txtEntryOther5.Text.ToUpper() != qso.fldOther5.ToUpper())) { continue; }
        if ((txtEntryOther6.Visible == true) && (txtEntryOther6.Text.Length > 0) && (txtEntryOther6.Text.ToUpper() != qso.fldOther6.ToUpper())) { continue; }
        if ((txtEntryOther7.Visible == true) && (txtEntryOther7.Text.Length > 0) && (txtEntryOther7.Text.ToUpper() != qso.fldOther7.ToUpper())) { continue; }
        if ((txtEntryOther8.Visible == true) && (txtEntryOther8.Text.Length > 0) && (txtEntryOther8.Text.ToUpper() != qso.fldOther8.ToUpper())) { continue; }
        // Points is numeric in the record, so it is compared through its ToString form; "5"
        // matches 5 but "05" does not.
        if ((txtEntryPoints.Visible == true) && (txtEntryPoints.Text.Length > 0) && (txtEntryPoints.Text.ToUpper() != qso.fldPoints.ToString().ToUpper())) { continue; }
        if ((txtEntryPower.Visible == true) && (txtEntryPower.Text.Length > 0) && (txtEntryPower.Text.ToUpper() != qso.fldPower.ToUpper())) { continue; }
        if ((txtEntryPrecedence.Visible == true) && (txtEntryPrecedence.Text.Length > 0) && (txtEntryPrecedence.Text.ToUpper() != qso.fldPrecedence.ToUpper())) { continue; }
        if ((txtEntryPrefix.Visible == true) && (txtEntryPrefix.Text.Length > 0) && (txtEntryPrefix.Text.ToUpper() != qso.fldPrefix.ToUpper())) { continue; }
        if ((txtEntryPropMode.Visible == true) && (txtEntryPropMode.Text.Length > 0) && (txtEntryPropMode.Text.ToUpper() != qso.fldPropMode.ToUpper())) { continue; }
        // Passes if any single character of the entry appears anywhere in the stored value,
        // case-insensitively; entering "XY" keeps a record whose field contains X or Y.
        if ((txtEntryQSLConfByR.Visible == true) && (txtEntryQSLConfByR.Text.Length > 0))
        {
          bool found = false;
          for (int x = 0; x < txtEntryQSLConfByR.Text.Length; x++)
          {
            if (qso.fldQSLConfByR.ToUpper().IndexOf(txtEntryQSLConfByR.Text.Substring(x, 1).ToUpper()) > -1)
            {
              found = true;
              break;
            }
          }
          if (!found) { continue; }
        }
        // Same any-character test as above, applied to the sent-confirmation field.
        if ((txtEntryQSLConfByS.Visible == true) && (txtEntryQSLConfByS.Text.Length > 0))
        {
          bool found = false;
          for (int x = 0; x < txtEntryQSLConfByS.Text.Length; x++)
          {
            if (qso.fldQSLConfByS.ToUpper().IndexOf(txtEntryQSLConfByS.Text.Substring(x, 1).ToUpper()) > -1)
            {
              found = true;
              break;
            }
          }
          if (!found) { continue; }
        }
        // A checked box requires the stored flag to be exactly "Y"; an unchecked box does not
        // filter, so it cannot be used to find records without the flag.
        if ((chkQSLRcvd.Visible == true) && (chkQSLRcvd.Checked) && (qso.fldQSLR != "Y")) { continue; }
        if ((chkQSLSent.Visible == true) && (chkQSLSent.Checked) && (qso.fldQSLS != "Y")) { continue; }
        if ((txtEntryQTHGroup.Visible == true) && (txtEntryQTHGroup.Text.Length > 0) && (txtEntryQTHGroup.Text.ToUpper() != qso.fldQTHGroup.ToUpper())) { continue; }
        if ((txtEntryRSTR.Visible == true) && (txtEntryRSTR.Text.Length > 0) && (txtEntryRSTR.Text.ToUpper() != qso.fldRstR.ToUpper())) { continue; }
        if ((txtEntryRSTS.Visible == true) && (txtEntryRSTS.Text.Length > 0) && (txtEntryRSTS.Text.ToUpper() != qso.fldRstS.ToUpper())) { continue; }
        if ((txtEntrySatName.Visible == true) && (txtEntrySatName.Text.Length > 0) && (txtEntrySatName.Text.ToUpper() != qso.fldSatName.ToUpper())) { continue; }
        if ((txtEntrySection.Visible == true) && (txtEntrySection.Text.Length > 0) && (txtEntrySection.Text.ToUpper() != qso.fldSection.ToUpper())) { continue; }
        if ((txtEntrySerialNoR.Visible == true) && (txtEntrySerialNoR.Text.Length > 0) && (txtEntrySerialNoR.Text.ToUpper() != qso.fldSerialNoR.ToUpper())) { continue; }
        if ((txtEntrySPC.Visible == true) && (txtEntrySPC.Text.Length > 0) && (txtEntrySPC.Text.ToUpper() != qso.fldSPC.ToUpper())) { continue; }
        if ((txtEntrySpcNum.Visible == true) && (txtEntrySpcNum.Text.Length > 0) && (txtEntrySpcNum.Text.ToUpper() != qso.fldSPCNum.ToUpper())) { continue; }
        if ((txtEntryState.Visible == true) && (txtEntryState.Text.Length > 0) && (txtEntryState.Text.ToUpper() != qso.fldState.ToUpper())) { continue; }
        if ((txtEntryTimeOff.Visible == true) && (txtEntryTimeOff.Text.Length > 0) && (txtEntryTimeOff.Text.ToUpper() != qso.fldTimeOffStr.ToUpper())) { continue; }
        if ((txtEntryTimeOn.Visible == true) && (txtEntryTimeOn.Text.Length > 0) && (txtEntryTimeOn.Text.ToUpper() != qso.fldTimeOnStr.ToUpper())) { continue; }

        QSOListTemp.QSOlistTemp.Add(qso);
      }

      // The matching count is passed so the list shows every match found.
      MainWorker.ListCallsInTempList(listView1, QSOListTemp.QSOlistTemp.Count);
      UpdateCountLabel();
      lblDialogue.Text = "Search Complete!";
      // Focus goes back to the call box, which is one of the controls that suppress the
      // Leave-triggered lookups.
      txtEntryCall.Focus();
    }


    private void frequencyPrivilegesToolStripMenuItem1_Click(object sender, EventArgs e)
    {
      // Shown modelessly, so each click opens another independent window.
      frmFrequencyPrivileges fp = new frmFrequencyPrivileges();
      fp.Show();
    }
    /// <summary>
    /// Copies every field of the last record in QSOList.QSOlist back into the entry controls. With
    /// an empty log only the focus change happens.
    /// </summary>
    private void recallToolStripMenuItem1_Click(object sender, EventArgs e)
    {
      txtEntryCall.Focus();
      if (QSOList.QSOlist.Count > 0)
      {
        int lc = QSOList.QSOlist.Count - 1;
        txtEntryCall.Text = QSOList.QSOlist[lc].fldCall;
        txtEntryAge.Text = QSOList.QSOlist[lc].fldAge;
        txtEntryARCI.Text = QSOList.QSOlist[lc].fldARCI;
        txtEntryBand.Text = QSOList.QSOlist[lc].fldBand;
        txtEntryCategory.Text = QSOList.QSOlist[lc].fldCategory;
        txtEntryCheck.Text = QSOList.QSOlist[lc].fldCheck;
        txtEntryClass.Text = QSOList.QSOlist[lc].fldClass;
        txtEntryComments.Text = QSOList.QSOlist[lc].fldComments;
        txtEntryContinent.Text = QSOList.QSOlist[lc].fldContinent;
        txtEntryCountryWorked.Text = QSOList.QSOlist[lc].fldCountryWorked;
        txtEntryCountyR.Text = QSOList.QSOlist[lc].fldCountyR;
        txtEntryCQZone.Text = QSOList.QSOlist[lc].fldCQZone;
        txtEntryDate.Text = QSOList.QSOlist[lc].fldDateStr;
        txtEntryFists.Text = QSOList.QSOlist[lc].fldFists;
        txtEntryFrequency.Text = QSOList.QSOlist[lc].fldFrequency;
        txtEntryGrid.Text = QSOList.QSOlist[lc].fldGridR;
        txtEntryIARUzone.Text = QSOList.QSOlist[lc].fldIARUZone;
        txtEntryIOTA.Text = QSOList.QSOlist[lc].fldIOTA;
        txtEntryITUz.Text = QSOList.QSOlist[lc].fldITUZone;
        txtEntryLightHouse.Text = QSOList.QSOlist[lc].fldLightHouse;
        txtEntryMode.Text = QSOList.QSOlist[lc].fldMode;
        txtEntryNameR.Text = QSOList.QSOlist[lc].fldNameR;
        txtEntryOther1.Text = QSOList.QSOlist[lc].fldOther1;
        txtEntryOther2.Text = QSOList.QSOlist[lc].fldOther2;
        txtEntryOther3.Text = QSOList.QSOlist[lc].fldOther3;
        txtEntryOther4.Text = QSOList.QSOlist[lc].fldOther4;
        txtEntryOther5.Text = QSOList.QSOlist[lc].fldOther5;
        txtEntryOther6.Text = QSOList.QSOlist[lc].fldOther6;
        txtEntryOther7.Text = QSOList.QSOlist[lc].fldOther7;
        txtEntryOther8.Text = QSOList.QSOlist[lc].fldOther8;
        txtEntryPoints.Text = QSOList.QSOlist[lc].fldPoints.ToString();
        txtEntryPower.Text = QSOList.QSOlist[lc].fldPower;
        txtEntryPrecedence.Text = QSOList.QSOlist[lc].fldPrecedence;
        txtEntryPrefix.Text = QSOList.QSOlist[lc].fldPrefix;
        txtEntryPropMode.Text = QSOList.QSOlist[lc].fldPropMode;
        txtEntryQSLConfByR.Text = QSOList.QSOlist[lc].fldQSLConfByR;
        txtEntryQSLConfByS.Text = QSOList.QSOlist[lc].fldQSLConfByS;
        // The check boxes are set from "Y" exactly; any other stored value, including lowercase,
        // leaves them unchecked.
        if (QSOList.QSOlist[lc].fldQSLR == "Y") { chkQSLRcvd.Checked = true; }
        else { chkQSLRcvd.Checked = false; }
        if (QSOList.QSOlist[lc].fldQSLS == "Y") { chkQSLSent.Checked = true; }
        else { chkQSLSent.Checked = false; }
        txtEntryQTHGroup.Text = QSOList.QSOlist[lc].fldQTHGroup;
        txtEntryRSTR.Text = QSOList.QSOlist[lc].fldRstR;
        txtEntryRSTS.Text = QSOList.QSOlist[lc].fldRstS;
        txtEntrySatName.Text = QSOList.QSOlist[lc].fldSatName;
        txtEntrySection.Text = QSOList.QSOlist[lc].fldSection;
        txtEntrySerialNoR.Text = QSOList.QSOlist[lc].fldSerialNoR;
        txtEntrySPC.Text = QSOList.QSOlist[lc].fldSPC;
        txtEntrySpcNum.Text = QSOList.QSOlist[lc].fldSPCNum;
        txtEntryState.Text = QSOList.QSOlist[lc].fldState;
        txtEntryTimeOff.Text = QSOList.QSOlist[lc].fldTimeOffStr;
        txtEntryTimeOn.Text = QSOList.QSOlist[lc].fldTimeOnStr;
        // Time-on is cut to its first five characters, for example "12:34:56" becomes "12:34".
        if (txtEntryTimeOn.Text.Length > 5)
        {
          txtEntryTimeOn.Text = txtEntryTimeOn.Text.Substring(0, 5);
        }
      }
    }
    private void btnLogContact_Click(object sender, EventArgs e)
    {
      // Logging is refused while mcge is enabled; the click is silently ignored.
      if (mcge.Enabled) { return; }
      LogTheContact();
    }

    private void txtEntryPower_Enter(object sender, EventArgs e)
    {
      // Power is pre-filled only when the box is blank and at least one QSO exists, so a typed
      // value is never overwritten.
      if ((txtEntryPower.Text.Length == 0) && (QSOList.QSOlist.Count > 0))
      {
        txtEntryPower.Text = LastPowerCurrentClient();
      }
    }

    private void clearToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // EscReset runs first, then the temp list is emptied and listed, and the main list is listed
      // last, so listView1 ends up showing main-list records.
      EscReset();
      QSOListTemp.QSOlistTemp.Clear();
      MainWorker.ListCallsInTempList(listView1, -1);
      MainWorker.ListCallsInMainList(this, listView1, -1);
      UpdateCountLabel();
    }

    private void UpdateCountLabel()
    {
      // The "N0" format adds group separators by the current culture, e.g. 1234 items give "1,234
      // Listed QSOs" in an English culture.
      FormFunctions.SetTextToControl(this, lblListedItems, listView1.Items.Count.ToString("N0") + " Listed QSOs", 0, true);
    }

    /// <summary>
    /// Keeps the radio buttons and the two menu items in step; only one of each pair stays checked.
    /// Nothing is relisted here.
    /// </summary>
    private void last50ToolStripMenuItem_Click(object sender, EventArgs e)
    {
      radioButtonAl.Checked = false;
      radioButtonLast20.Checked = true;
      last50ToolStripMenuItem.Checked = true;
      allToolStripMenuItem.Checked = false;
    }

    private void allToolStripMenuItem_Click(object sender, EventArgs e)
    {
      radioButtonAl.Checked = true;
      radioButtonLast20.Checked = false;
      last50ToolStripMenuItem.Checked = false;
      allToolStripMenuItem.Checked = true;
    }

    /// <summary>
    /// Lists records whose primary key lies in an inclusive range chosen in a dialog, which starts
    /// at 1 and ends at MainWorker.LastLoadedPrimaryKeyNumberIncrement.
    /// </summary>
    private void fromToToolStripMenuItem_Click(object sender, EventArgs e)
    {
      int fromValue = 1;
      int toValue = MainWorker.LastLoadedPrimaryKeyNumberIncrement;

      frmFromTo ft = new frmFromTo();
      ft.fStart = "1";
      ft.fEnd = MainWorker.LastLoadedPrimaryKeyNumberIncrement.ToString();
      ft.ShowDialog();

      bool b1 = int.TryParse(ft.fStart, out fromValue);
      bool b2 = int.TryParse(ft.fEnd, out toValue);

      // Any unparsable bound, a negative start or a non-positive end leaves the current list
      // untouched. A start of 0 is accepted, and a start above the end yields an empty list.
      if (b1 == false) { return; }
      if (b2 == false) { return; }
      if (fromValue < 0) { return; }
      if (toValue <= 0) { return; }

      QSOListTemp.QSOlistTemp.Clear();

      foreach (VariablesQSORecord val in QSOList.QSOlist)
      {
        // Both ends are inclusive: a range of 10 to 20 keeps keys 10 through 20, which is 11
        // records if every key exists.
        if ((val.fldPrimaryKey >= fromValue) && (val.fldPrimaryKey <= toValue))
        {
          QSOListTemp.QSOlistTemp.Add(val);
        }
      }

      MainWorker.ListCallsInTempList(listView1, -1);

      UpdateCountLabel();
    }

    private void statesCountiesCountriesOtherToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // fileTimer is paused for the lifetime of the modal awards dialog and restarted when it
      // closes.
      fileTimer.Enabled = false;
      // stateNames has a fixed length of 50, so txtEntryState must hold no more than 50 items. Unused
      // slots stay null.
      string[] stateNames = new string[50];
      // The dialog receives the state combo's items as strings, in the same order as the combo.
      for (int k = 0; k < txtEntryState.Items.Count; k++)
      {
        stateNames[k] = txtEntryState.Items[k].ToString();
      }

      frmAwards1 fa = new frmAwards1(stateNames);
      fa.ShowDialog();
      fileTimer.Enabled = true;
    }

    private void gridsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Same pause-and-resume pattern around the modal dialog as the awards menu above.
      fileTimer.Enabled = false;
      frmAwards2 fa = new frmAwards2();
      fa.ShowDialog();
      fileTimer.Enabled = true;
    }
    /// <summary>
    /// Each alert menu handler clears all five check marks, stores its own number in
    /// Variables.NewAlertSetting (0 for off, 1 to 4 for the others, in menu order), checks itself,
    /// then calls WSJTWorker.Reindex. Reindex comes last so it sees the new setting.
    /// </summary>
    private void alertIfNewToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ClearAlertMenuSettings();
      Variables.NewAlertSetting = 1;
      alertIfNewToolStripMenuItem.Checked = true;
      WSJTWorker.Reindex();
    }

    /// <summary>
    /// Unchecks all five alert items so that the caller can check exactly one afterwards.
    /// </summary>
    private void ClearAlertMenuSettings()
    {
      turnAlertFunctionOffToolStripMenuItem.Checked = false;
      alertIfNewToolStripMenuItem.Checked = false;
      alertIfNewOnCurrentBandToolStripMenuItem.Checked = false;
      alertIfNewOnCurrentModeToolStripMenuItem.Checked = false;
      alertIfNewOnCurrentBandAndModeToolStripMenuItem.Checked = false;
    }

    private void turnAlertFunctionOffToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ClearAlertMenuSettings();
      Variables.NewAlertSetting = 0;
      turnAlertFunctionOffToolStripMenuItem.Checked = true;
      WSJTWorker.Reindex();
    }

    private void alertIfNewOnCurrentBandToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ClearAlertMenuSettings();
      Variables.NewAlertSetting = 2;
      alertIfNewOnCurrentBandToolStripMenuItem.Checked = true;
      WSJTWorker.Reindex();
    }

    private void alertIfNewOnCurrentModeToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ClearAlertMenuSettings();
      Variables.NewAlertSetting = 3;
      alertIfNewOnCurrentModeToolStripMenuItem.Checked = true;
      WSJTWorker.Reindex();
    }

    private void alertIfNewOnCurrentBandAndModeToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ClearAlertMenuSettings();
      Variables.NewAlertSetting = 4;
      alertIfNewOnCurrentBandAndModeToolStripMenuItem.Checked = true;
      WSJTWorker.Reindex();
    }

    private void txtEntryARCI_Leave(object sender, EventArgs e)
    {

    }

    private void txtEntryFists_Leave(object sender, EventArgs e)
    {

    }

    private void txtEntryQTHGroup_Leave(object sender, EventArgs e)
    {

    }

    private void txtEntrySatName_Leave(object sender, EventArgs e)
    {

    }

    private void txtEntrySPC_Leave(object sender, EventArgs e)
    {

    }

    private void txtEntrySpcNum_Leave(object sender, EventArgs e)
    {

    }

    private void txtEntrySection_Leave(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Sends a DX spot for the most recent record over telnet. It returns early when the option is
    /// off, telnet is disabled, the log is empty, or that record's country equals the user's
    /// country (case-insensitive), so only contacts outside the user's country are spotted.
    /// </summary>
    private void SpotDXOnEntry()
    {
      if ((Variables.SpotDXOnEntry == false) || (MainWorker.telnetWorker.TelnetEnabled() == false) || (QSOList.QSOlist.Count <= 0) || (QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCountryWorked.ToUpper() == Variables.userCountry.ToUpper())) { return; }

      string call = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCall;
      double f = 0d;
      // The stored frequency is multiplied by 1000; a stored "14.025" becomes 14025.0. A parse
      // failure leaves f at 0, which leads to the prompt below.
      double.TryParse(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldFrequency, out f);
      f *= 1000d;
      if (f == 0d)
      {
        string freq = "";
        System.Media.SystemSounds.Beep.Play();
        // The typed value is taken as already being in kilohertz and is not multiplied. If it is
        // blank, unparsable or not positive, no spot is sent.
        InputBox.Display("Frequency Required to Post DX Spot", "Please enter the DX Spot Frequency in Kilohertz.", ref freq);
        double.TryParse(freq, out f);
      }

      if (f > 0d)
      {
        // "f1" gives one decimal in the current culture, e.g. "14025.0", and the text passes
        // through CheckAndReformatForCommaInsteadOfDecimal before building "DX 14025.0 CALL" plus
        // CR LF.
        string spot = "DX " + StringFunctions.CheckAndReformatForCommaInsteadOfDecimal((f).ToString("f1")) + " " + call + "\r\n";
        MainWorker.telnetWorker.TelnetWrite(spot);
      }
    }
    private void lblTimeRegular_Click(object sender, EventArgs e)
    {

    }

    private void spotDXOnEntryDXOnlyToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Flips the flag, then sets the check mark from the flag so the two cannot disagree.
      if (Variables.SpotDXOnEntry) { Variables.SpotDXOnEntry = false; }
      else { Variables.SpotDXOnEntry = true; }
      spotDXOnEntryDXOnlyToolStripMenuItem.Checked = Variables.SpotDXOnEntry;
    }

    private void mnuMarkSelectedRecordsAsQSLToolStripMenuItem_Click(object sender, EventArgs e)
    {

    }

    private void carryCommentsDataForwardToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Same toggle pattern as the DX spot option, for Variables.CarryCommentsDataForward.
      if (Variables.CarryCommentsDataForward) { Variables.CarryCommentsDataForward = false; }
      else { Variables.CarryCommentsDataForward = true; }
      carryCommentsDataForwardToolStripMenuItem.Checked = Variables.CarryCommentsDataForward;
    }
  }
}
