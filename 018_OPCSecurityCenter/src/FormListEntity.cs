/*
 * Shows the entities of the first subsystem held by the shared OPC_Interface in a three-column
 * grid, and can export the same set to a delimited file. Eight flags, one per entity kind, decide
 * which lists ListEntityUpdate reads; each checkbox handler copies its box's state into its flag
 * and rebuilds everything. Each rebuild fills the grid rows and listCSV_Entity side by side, in
 * the same order. The export reads only listCSV_Entity, so the file holds exactly what the last
 * rebuild showed. The constructor must run before Load, because Load triggers the first rebuild.
 */

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using OPC_SecurityCenter.CSV_Class;
using Lantedor.Sdk.Entities;



namespace OPC_SecurityCenter
{
    public partial class FormListEntity : Form
    {
        

        #region ListEntity
        /// <summary>
        /// All flags start true to agree with the designer, where every checkbox starts checked.
        /// Checked is set there before the CheckedChanged handlers are attached, so no handler runs
        /// during InitializeComponent.
        /// </summary>
        private bool isViewed_Camera = true;
        private bool isViewed_Sequence = true;
        private bool isViewed_Monitor = true;
        private bool isViewed_Zone = true;
        private bool isViewed_Area = true;
        private bool isViewed_Map = true;
        private bool isViewed_Alarm = true;
        private bool isViewed_Macro = true;
        #endregion ListEntity



        /// <summary>
        /// Holds one CSV_Entity per grid row, in the same order, and is rebuilt with the grid on
        /// every update. Export walks this list rather than the grid, so it can include description
        /// and GUID, which the grid does not show.
        /// </summary>
        List<CSV_Entity> listCSV_Entity;
        /// <summary>
        /// Supplies the entity lists through listSUBSYSTEM[0] and the export delimiter through
        /// objSettings; the form reads both but never assigns them.
        /// </summary>
        private OPC_Interface OPCInterface;

        //-----------------------------
        //Constractor
        //-----------------------------
        public FormListEntity(ref OPC_Interface _OPCInterface)
        {
            OPCInterface = _OPCInterface;
            InitializeComponent();

            // Created here so that the first ListEntityUpdate, run from Load, can call Clear on
            // it; without it that call would throw a NullReferenceException.
            listCSV_Entity = new List<CSV_Entity>();
        }


        //-----------------------------
        //Form Load
        //-----------------------------
        private void FormListEntity_Load(object sender, EventArgs e)
        {
            // Runs the first fill; at this point every flag is still true, so every kind with a
            // non-null list is shown.
            ListEntityUpdate();
        }


        //--------------------------------------
        // Entity List update
        //--------------------------------------
        #region ListEntity
        private void ListEntityUpdate()
        {
            // Both collections are emptied first, so each rebuild replaces the rows rather than
            // adding to them; toggling a box twice leaves the same rows, not duplicates.
            listCSV_Entity.Clear();
            dataGridViewListEntity.Rows.Clear();

            // Kinds are appended in a fixed order: cameras, sequences, monitors, zones, areas,
            // maps, alarms, then macros. A kind is skipped when its flag is false or its list is
            // null, and an empty list adds nothing. Only subsystem index 0 is ever read.
            if (isViewed_Camera && OPCInterface.listSUBSYSTEM[0].listCamera != null)
            {
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[0].listCamera.Count; i++)
                {
                    string id = OPCInterface.listSUBSYSTEM[0].listCamera[i].LogicalId.ToString();
                    string type = OPCInterface.listSUBSYSTEM[0].listCamera[i].EntityType.ToString();
                    string name = OPCInterface.listSUBSYSTEM[0].listCamera[i].Name;
                    string guid = OPCInterface.listSUBSYSTEM[0].listCamera[i].Guid.ToString();


                    // The three strings fill the grid's columns in order: ID, Type, and the column
                    // named Description whose header reads Name.
                    dataGridViewListEntity.Rows.Add(new string[] { id, type, name });

                    // The whole entity is passed in; export later reads LogicalID, Type, Name,
                    // Description and GUID from the resulting object.
                    listCSV_Entity.Add(new CSV_Entity(OPCInterface.listSUBSYSTEM[0].listCamera[i]));
                }
            }

            if (isViewed_Sequence && OPCInterface.listSUBSYSTEM[0].listCameraSequence != null)
            {
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[0].listCameraSequence.Count; i++)
                {
                    string id = OPCInterface.listSUBSYSTEM[0].listCameraSequence[i].LogicalId.ToString();
                    string type = OPCInterface.listSUBSYSTEM[0].listCameraSequence[i].EntityType.ToString();
                    string name = OPCInterface.listSUBSYSTEM[0].listCameraSequence[i].Name;
                    string guid = OPCInterface.listSUBSYSTEM[0].listCameraSequence[i].Guid.ToString();


                    dataGridViewListEntity.Rows.Add(new string[] { id, type, name });

                    listCSV_Entity.Add(new CSV_Entity(OPCInterface.listSUBSYSTEM[0].listCameraSequence[i]));
                }
            }

            if (isViewed_Monitor && OPCInterface.listSUBSYSTEM[0].listMonitor != null)
            {
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[0].listMonitor.Count; i++)
                {
                    string id = OPCInterface.listSUBSYSTEM[0].listMonitor[i].LogicalId.ToString();
                    string type = OPCInterface.listSUBSYSTEM[0].listMonitor[i].EntityType.ToString();
                    string name = OPCInterface.listSUBSYSTEM[0].listMonitor[i].Name;
                    string guid = OPCInterface.listSUBSYSTEM[0].listMonitor[i].Guid.ToString();


                    dataGridViewListEntity.Rows.Add(new string[] { id, type, name });

                    listCSV_Entity.Add(new CSV_Entity(OPCInterface.listSUBSYSTEM[0].listMonitor[i]));
                }
            }

            if (isViewed_Zone && OPCInterface.listSUBSYSTEM[0].listZone != null)
            {
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[0].listZone.Count; i++)
                {
                    string id = OPCInterface.listSUBSYSTEM[0].listZone[i].LogicalId.ToString();
                    string type = OPCInterface.listSUBSYSTEM[0].listZone[i].EntityType.ToString();
                    string name = OPCInterface.listSUBSYSTEM[0].listZone[i].Name;
                    string guid = OPCInterface.listSUBSYSTEM[0].listZone[i].Guid.ToString();


                    dataGridViewListEntity.Rows.Add(new string[] { id, type, name });

                    listCSV_Entity.Add(new CSV_Entity(OPCInterface.listSUBSYSTEM[0].listZone[i]));
                }
            }

            if (isViewed_Area && OPCInterface.listSUBSYSTEM[0].listArea != null)
            {
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[0].listArea.Count; i++)
                {
                    string id = OPCInterface.listSUBSYSTEM[0].listArea[i].LogicalId.ToString();
                    string type = OPCInterface.listSUBSYSTEM[0].listArea[i].EntityType.ToString();
                    string name = OPCInterface.listSUBSYSTEM[0].listArea[i].Name;
                    string guid = OPCInterface.listSUBSYSTEM[0].listArea[i].Guid.ToString();


                    dataGridViewListEntity.Rows.Add(new string[] { id, type, name });

                    listCSV_Entity.Add(new CSV_Entity(OPCInterface.listSUBSYSTEM[0].listArea[i]));
                }
            }

            if (isViewed_Map && OPCInterface.listSUBSYSTEM[0].listMap != null)
            {
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[0].listMap.Count; i++)
                {
                    string id = OPCInterface.listSUBSYSTEM[0].listMap[i].LogicalId.ToString();
                    string type = OPCInterface.listSUBSYSTEM[0].listMap[i].EntityType.ToString();
                    string name = OPCInterface.listSUBSYSTEM[0].listMap[i].Name;
                    string guid = OPCInterface.listSUBSYSTEM[0].listMap[i].Guid.ToString();


                    dataGridViewListEntity.Rows.Add(new string[] { id, type, name });

                    listCSV_Entity.Add(new CSV_Entity(OPCInterface.listSUBSYSTEM[0].listMap[i]));
                }
            }

            if (isViewed_Alarm && OPCInterface.listSUBSYSTEM[0].listAlarm != null)
            {
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[0].listAlarm.Count; i++)
                {
                    string id = OPCInterface.listSUBSYSTEM[0].listAlarm[i].LogicalId.ToString();
                    string type = OPCInterface.listSUBSYSTEM[0].listAlarm[i].EntityType.ToString();
                    string name = OPCInterface.listSUBSYSTEM[0].listAlarm[i].Name;
                    string guid = OPCInterface.listSUBSYSTEM[0].listAlarm[i].Guid.ToString();


                    dataGridViewListEntity.Rows.Add(new string[] { id, type, name });

                    listCSV_Entity.Add(new CSV_Entity(OPCInterface.listSUBSYSTEM[0].listAlarm[i]));
                }
            }

            if (isViewed_Macro && OPCInterface.listSUBSYSTEM[0].listMacro != null)
            {
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[0].listMacro.Count; i++)
                {
                    string id = OPCInterface.listSUBSYSTEM[0].listMacro[i].LogicalId.ToString();
                    string type = OPCInterface.listSUBSYSTEM[0].listMacro[i].EntityType.ToString();
                    string name = OPCInterface.listSUBSYSTEM[0].listMacro[i].Name;
                    string guid = OPCInterface.listSUBSYSTEM[0].listMacro[i].Guid.ToString();


                    dataGridViewListEntity.Rows.Add(new string[] { id, type, name });

                    listCSV_Entity.Add(new CSV_Entity(OPCInterface.listSUBSYSTEM[0].listMacro[i]));
                }
            }
        }

        private void checkBox_Camera_CheckedChanged(object sender, EventArgs e)
        {
            isViewed_Camera = checkBox_Camera.Checked;
            ListEntityUpdate();
        }

        /// <summary>
        /// Handler names such as Input, Microphone, Output, Speaker and Screen do not match their
        /// kinds; the designer wires each one to the checkbox whose state it reads here.
        /// </summary>
        private void checkBox_Input_CheckedChanged(object sender, EventArgs e)
        {
            isViewed_Sequence = checkBox_Sequence.Checked;
            ListEntityUpdate();
        }

        private void checkBox_Microphone_CheckedChanged(object sender, EventArgs e)
        {
            isViewed_Monitor = checkBox_Monitor.Checked;
            ListEntityUpdate();
        }

        private void checkBox_Output_CheckedChanged(object sender, EventArgs e)
        {
            isViewed_Zone = checkBox_Zone.Checked;
            ListEntityUpdate();
        }

        private void checkBox_Speaker_CheckedChanged(object sender, EventArgs e)
        {
            isViewed_Area = checkBoxArea.Checked;
            ListEntityUpdate();
        }

        private void checkBox_Screen_CheckedChanged(object sender, EventArgs e)
        {
            isViewed_Map = checkBox_Map.Checked;
            ListEntityUpdate();
        }


        private void checkBox_Alarm_CheckedChanged(object sender, EventArgs e)
        {
            isViewed_Alarm = checkBox_Alarm.Checked;
            ListEntityUpdate();
        }


        private void checkBox_Macro_CheckedChanged(object sender, EventArgs e)
        {
            isViewed_Macro = checkBox_Macro.Checked;
            ListEntityUpdate();
        }

        /// <summary>
        /// Exports whatever the last rebuild collected, so unchecked kinds are left out of the
        /// file.
        /// </summary>
        private void button_ExportCSV_Click(object sender, EventArgs e)
        {
            export_ListEntity_CSV();
        }



        //---------------------------
        //List Export CSV
        //---------------------------
        public void export_ListEntity_CSV()
        {

            // Any exception, from the dialog, the file writer or a row, is caught below, printed
            // to the console and shown to the user in a message box; any rows already written stay
            // in the file.
            try
            {
                // Builds a default name from the current time, zero-padded: year to four digits,
                // month through second to two, milliseconds to three. For example, hour 9, minute
                // 5, second 7 and millisecond 42 give "-09_05_07_042_ListEntity.csv" after the
                // date part.
                string fileName = string.Format("{0:D4}_{1:D2}_{2:D2}-{3:D2}_{4:D2}_{5:D2}_{6:D3}_ListEntity.csv",
                DateTime.Now.Year,
                DateTime.Now.Month,
                DateTime.Now.Day,
                DateTime.Now.Hour,
                DateTime.Now.Minute,
                DateTime.Now.Second,
                DateTime.Now.Millisecond);
                
                // The proposed name is only a suggestion in the dialog; if the user cancels,
                // nothing is written.
                saveFileDialog_ListExport.FileName = fileName;
                if (saveFileDialog_ListExport.ShowDialog() == DialogResult.OK)
                {
                    // Takes the path the user confirmed, which may differ from the proposed name.
                    fileName = saveFileDialog_ListExport.FileName;


                    // The delimiter comes from settings as a single char and is passed to the
                    // writer for every row.
                    char _delimit = OPCInterface.objSettings.strCSVexportDelimiter;

                    //Use File Writer  
                    using (CsvFileWriter writer = new CsvFileWriter(fileName, _delimit))
                    {
                        // One CsvRow is reused: first for the header, then cleared and refilled
                        // for each entity.
                        CsvRow row = new CsvRow();

                        //Title
                        row.Add(String.Format("Logical Id", 0));
                        row.Add(String.Format("Type", 1));
                        row.Add(String.Format("Name", 2));
                        row.Add(String.Format("Description", 2));
                        row.Add(String.Format("GUID", 2));
                        // The header format strings contain no placeholders, so String.Format
                        // ignores the extra arguments and writes each literal text as is. That
                        // gives five header cells, matching the five cells of each data row.
                        writer.WriteRow(row);

                        // Rows are written in listCSV_Entity order, which is the rebuild order, so
                        // sorting or reordering columns in the grid does not change the file.
                        for (int i = 0; i < listCSV_Entity.Count; i++)
                        {

                            // Without this Clear, each row would also carry the cells of every row
                            // before it.
                            row.Clear();
                            row.Add(Convert.ToString(listCSV_Entity[i].LogicalID));
                            row.Add(Convert.ToString(listCSV_Entity[i].Type));
                            row.Add(Convert.ToString(listCSV_Entity[i].Name));
                            row.Add(Convert.ToString(listCSV_Entity[i].Description));
                            row.Add(Convert.ToString(listCSV_Entity[i].GUID));
                            writer.WriteRow(row);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                MessageBox.Show(this, e.Message, "Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion ListEntity

    }
}
