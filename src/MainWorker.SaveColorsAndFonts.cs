/*
 * Reads the current colour, font and display-flag values from Variables and converts each to text
 * with StringFunctions. It records each value on a single UserPreferencesGeneric writer under a
 * fixed key. That writer is saved first to an optional path the caller supplies, and then always
 * to ColorAndFontSettings.xml under userPathSettings. If the custom save fails, a message box
 * tells the user, and the default save still runs.
 */
using System.Windows.Forms;

namespace ZalleDor
{
   
    partial class MainWorker
    {
        /// <summary>
        /// With the default empty string, the custom file is skipped and only the standard settings
        /// file is written; a null argument is not equal to "" and so goes into the custom-save
        /// branch.
        /// </summary>
        public static void SaveColorsAndFonts(string CustomizedColorFile = "" )
        {
            // This one writer holds every key set below, so both saves at the end write the same
            // set of entries.
            var Writer = new UserPreferencesGeneric();
            
            // Each colour and font is passed through a StringFunctions converter so that every
            // entry is handed to the writer as a string.
            Writer.UpdateUserPreferences("MultiplierColorWorked", StringFunctions.ColorToString(Variables.ConfirmedReceivedColor));
            Writer.UpdateUserPreferences("MultiplierColorRemaining", StringFunctions.ColorToString(Variables.ConfirmedSentColor));
            Writer.UpdateUserPreferences("MultiplierColorNeededSpot", StringFunctions.ColorToString(Variables.ConfirmedSentAndReceivedColor));

            Writer.UpdateUserPreferences("MainListForecolor", StringFunctions.ColorToString(Variables.MainListForecolor));
            Writer.UpdateUserPreferences("MainListBackcolor", StringFunctions.ColorToString(Variables.MainListBackcolor));
            Writer.UpdateUserPreferences("MainListAlternatingBackcolor", StringFunctions.ColorToString(Variables.MainListAlternatingBackcolor));
            Writer.UpdateUserPreferences("MainListFont", StringFunctions.FontToString(Variables.MainListFont));

            Writer.UpdateUserPreferences("DXListForecolor", StringFunctions.ColorToString(Variables.DXListForecolor));
            Writer.UpdateUserPreferences("DXListBackcolor", StringFunctions.ColorToString(Variables.DXListBackcolor));
            Writer.UpdateUserPreferences("DXListFont", StringFunctions.FontToString(Variables.DXListFont));

            Writer.UpdateUserPreferences("ActiveTextboxBackcolor", StringFunctions.ColorToString(Variables.ActiveTextBoxBackColor));
            Writer.UpdateUserPreferences("FormColor", StringFunctions.ColorToString(Variables.FormColor));
            Writer.UpdateUserPreferences("FormForecolor", StringFunctions.ColorToString(Variables.FormForeColor));

            Writer.UpdateUserPreferences("FormFont", StringFunctions.FontToString(Variables.FormFont));
            Writer.UpdateUserPreferences("FormBearingDistContFont", StringFunctions.FontToString(Variables.FormBearingDistContFont));
            Writer.UpdateUserPreferences("FormMenuFont", StringFunctions.FontToString(Variables.FormMenuFont));

            Writer.UpdateUserPreferences("LabelForeColor", StringFunctions.ColorToString(Variables.LabelForeColor));
            Writer.UpdateUserPreferences("LabelForeColor2", StringFunctions.ColorToString(Variables.LabelForeColor));
            Writer.UpdateUserPreferences("LabelBackcolor", StringFunctions.ColorToString(Variables.LabelBackColor));
            Writer.UpdateUserPreferences("LabelFont", StringFunctions.FontToString(Variables.LabelFont));
         
            Writer.UpdateUserPreferences("TextboxForecolor", StringFunctions.ColorToString(Variables.TextBoxForeColor));
            Writer.UpdateUserPreferences("TextboxBackcolor", StringFunctions.ColorToString(Variables.TextBoxBackColor));
            Writer.UpdateUserPreferences("TextboxFont", StringFunctions.FontToString(Variables.TextBoxFont));

            Writer.UpdateUserPreferences("LabelOtherForecolor", StringFunctions.ColorToString(Variables.LabelOtherForeColor));
            Writer.UpdateUserPreferences("LabelOtherBackcolor", StringFunctions.ColorToString(Variables.LabelOtherBackColor));


            Writer.UpdateUserPreferences("btnForecolor", StringFunctions.ColorToString(Variables.btnForecolor));
            Writer.UpdateUserPreferences("btnBackcolor", StringFunctions.ColorToString(Variables.btnBackcolor));


            // These flags are stored as their ToString text rather than through a StringFunctions
            // converter.
            Writer.UpdateUserPreferences("MainListAlternatingColors", Variables.AlternateMainListBackcolorWithDefault.ToString());
            Writer.UpdateUserPreferences("UseDXSpotsListBackColorOnBandmap", Variables.UseDXSpotsListBackColorOnBandmap.ToString());

            Writer.UpdateUserPreferences("UserUseQSLColors", Variables.UseQSOStatusColors.ToString());

            // The check is an exact string comparison, so a path made only of spaces still counts
            // as a custom file.
            if(CustomizedColorFile != "")
            {
                // The try covers only the custom save, so an error there is shown to the user and
                // execution then carries on to the default save below.
                try
                {
                    Writer.SaveSettingsFile(CustomizedColorFile);
                }
                catch (System.Exception ex)
                {
                    // The message is the exception text, then a blank line (two CRLF pairs), then
                    // "Unable to save" followed by the path that was passed in.
                    MessageBox.Show(ex.Message + "\r\n" + "\r\n" + "Unable to save " + CustomizedColorFile,
                        "Error Saving Customized Color Settings File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }


            // This save sits outside any try, so a failure here is not caught in this method and
            // reaches the caller; it runs on every call, whether or not a custom file was given.
            Writer.SaveSettingsFile(userPathSettings + "\\ColorAndFontSettings.xml");

        }
    }
}
