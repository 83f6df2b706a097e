/*
 * Collects the CustomEntry controls once, at construction, by walking a view tree through
 * StackLayout, Grid, Frame and ScrollView containers; entries inside other container types are not
 * found. getInvalidField checks them in tree order and returns the placeholder of the first entry
 * whose text fails isValidField, or null when all pass. The placeholder also serves as the field's
 * kind. Entries added after construction are never checked.
 */
using dordanix.Tools.CustomRenderers;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace dordanix.Tools {
    class FormsTool {
        List<CustomEntry> c_entry_list;
        public bool lockBusy { get; set; }

        public FormsTool(View top_level) {
            this.c_entry_list = new List<CustomEntry>();
            extractCustomEntryObjects(top_level);
        }

        public string getInvalidField() {
            foreach (CustomEntry c_entry in c_entry_list) {
                string value = c_entry.Text;
                string semantic = c_entry.Placeholder;
                if (!isValidField(value, semantic)) {
                    return semantic;
                }
            }
            return null;
        }
        
        private void extractCustomEntryObjects(View view) {
            if (view is CustomEntry) { c_entry_list.Add((CustomEntry)view); }

            if (view is StackLayout) {
                foreach (View view_child in ((StackLayout)view).Children) {
                    extractCustomEntryObjects(view_child);
                }
            }
            if (view is Frame) {
                extractCustomEntryObjects(((Frame)view).Content);
            }
            if (view is ScrollView) {
                extractCustomEntryObjects(((ScrollView)view).Content);
            }
            if (view is Grid) {
                foreach (View view_child in ((Grid)view).Children) {
                    extractCustomEntryObjects(view_child);
                }
            }
        }

        public bool isValidField(string value, string semantic) {
            Regex regex = null;
            if (string.IsNullOrWhiteSpace(value)) {
                return false;
            }

            if (semantic == "E-Mail") {
                regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
            }
            if (semantic == "Numero di telefono") {
                regex =
                    new Regex(@"^[+]*[(]{0,1}[0-9]{1,4}[)]{0,1}[-\s\./0-9]*$");
            }
            if (semantic == "Codice Fiscale") {
                regex = new Regex(
                @"^([a-zA-Z]{6}[0-9]{2}[abcdehlmprstABCDEHLMPRST]{1}[0-9]{2}([a-zA-Z]{1}[0-9]{3})[a-zA-Z]{1})+$");
            }

            return regex == null || regex.IsMatch(value.Trim());
        }
    }
}
