/*
 * Builds HTML markup for dynamic form fields and tab headers from metadata DataRows. ADDControls
 * reads wmfd_* columns and branches on wmfd_type (txt, num, ddl, dtp, chk). Where wmfd_script is
 * set, it runs that script through QueryExecuteObject.dataTable to prefill a value, a checked
 * state or a list of options. ADDTABControl reads wmft_* columns and produces one tab header item.
 * Both methods log any failure through WebLog and then throw a new Exception with the same
 * message.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Calleria.Sales
{
    public static class BindASPControls
    {
        /// <summary>
        /// Returns the markup for one element, built by string concatenation. A wmfd_type outside
        /// the five handled values leaves the result as the empty string. bool.Parse accepts only
        /// "True" or "False" in any letter case, so any other value in wmfd_readonly or
        /// wmfd_mandatory throws, and the catch below rethrows it.
        /// </summary>
        public static string ADDControls(DataRow dr)
        {
            string controls = "";
            try
            {
                // Either the bare attribute word or empty, and it is pasted straight into the tag
                // text. Only some branches emit it.
                string readonlyVal = bool.Parse(dr["wmfd_readonly"].ToString()) ? "readonly" : "";
                string dataType = dr["wmfd_type"].ToString().ToLower();
                string lovname = dr["wmfd_lov_name"].ToString();
                string scriptName = dr["wmfd_script"].ToString();
                string format = dr["wmfd_format"].ToString();
                bool ismandatory = bool.Parse(dr["wmfd_mandatory"].ToString());
                string columnname = dr["wmfd_utytable_column_name"].ToString();
                // Mandatory fields get the txtmand class added to the end of the class list.
                string spnCls = ismandatory ? "txtmand" : "";
                string MultiLOV = dr["wmfd_lov_checkbox"].ToString().ToLower();
                // The value "0" means no linked field. Any other value is written out as
                // data-sublov.
                string wmfd_get_value_wmfd_id = dr["wmfd_get_value_wmfd_id"].ToString();
                string wmfd_caption = dr["wmfd_caption"].ToString();
                string wmfd_id = dr["wmfd_id"].ToString();
                string length = dr["wmfd_length"].ToString();
                string display = dr["wmfd_lov_display_value_member"].ToString();
                string lovfilter = dr["wmfd_lov_filter"].ToString();
                // dataType was lowercased above, so a type stored as "TXT" still matches here.
                if (dataType.Equals("txt"))
                {
                    // The four text cases come from whether an LOV name is set and whether the
                    // linked field id is "0". In this first case, data-lovfilter carries the
                    // display member column and data-lovqueryreplace carries wmfd_lov_filter.
                    if (lovname != "" && wmfd_get_value_wmfd_id == "0")
                    {

                        controls = "<input type='text' class='form-control  border-0 p-0 textboxheight txtfocus border0 lov " + spnCls + "' id='" + wmfd_id + "' data-lov='" + lovname + "' data-columnname='" + columnname + "' data-multi='" + MultiLOV + "' data-lovfilter='" + display + "' data-lovqueryreplace='" + lovfilter + "' maxlength='" + length + "' autocomplete='off' />";
                    }
                    else if (lovname != "" && wmfd_get_value_wmfd_id != "0")
                    {
                        controls = "<input type='text' class='form-control  border-0 p-0 textboxheight txtfocus border0 lov " + spnCls + "' id='" + wmfd_id + "' data-lov='" + lovname + "' data-columnname='" + columnname + "' data-multi='" + MultiLOV + "' data-sublov='" + wmfd_get_value_wmfd_id + "' maxlength='" + length + "' autocomplete='off'/>";
                    }
                    else if (lovname == "" && wmfd_get_value_wmfd_id != "0")
                    {
                        controls = "<input type='text' class='form-control  border-0 p-0 textboxheight txtfocus border0 " + spnCls + "' id='" + wmfd_id + "' data-columnname='" + columnname + "' data-sublov='" + wmfd_get_value_wmfd_id + "' maxlength='" + length + "' autocomplete='off'/>";
                    }
                    else
                    {
                        // This is the plain text box, and it is the only text branch that emits
                        // readonlyVal.
                        string datas = "";

                        if (scriptName != "")
                        {
                            DataTable dtscript = QueryExecuteObject.dataTable(scriptName);
                            // Only the first column of the first row is used as the default value.
                            // An empty result leaves datas empty, so the box gets no value
                            // attribute.
                            datas = dtscript.Rows.Count > 0 ? dtscript.Rows[0][0].ToString() : "";
                        }

                        if (datas != "")
                        {
                            controls = "<input type='text' class='form-control  border-0 p-0 textboxheight txtfocus border0 " + spnCls + "' data-columnname='" + columnname + "' " + readonlyVal + " value='" + datas + "' id='" + wmfd_id + "' maxlength='" + length + "' autocomplete='off'/>";
                        }
                        else
                        {
                            controls = "<input type='text' class='form-control  border-0 p-0 textboxheight txtfocus border0 " + spnCls + "' data-columnname='" + columnname + "' " + readonlyVal + " id='" + wmfd_id + "' maxlength='" + length + "' autocomplete='off'/>";
                        }
                    }
                }
                else if (dataType.Equals("num"))
                {
                    // A script value is checked first, so a prefilled number wins over the
                    // data-sublov case. data-format is only emitted when the box is prefilled or
                    // in the default case.
                    string datte = "";

                    if (scriptName != "")
                    {
                        DataTable dtscript = QueryExecuteObject.dataTable(scriptName);
                        datte = dtscript.Rows.Count > 0 ? dtscript.Rows[0][0].ToString() : "";
                    }

                    if (datte != "")
                    {
                        controls = "<input type='text' class='form-control border-0 p-0 textboxheight txtfocus border0 " + spnCls + "' value='" + datte + "' data-format='" + format + "' data-columnname='" + columnname + "' " + readonlyVal + " id='" + wmfd_id + "' maxlength='" + length + "' autocomplete='off'/>";
                    }
                    else if (lovname == "" && wmfd_get_value_wmfd_id != "0")
                    {
                        controls = "<input type='text' class='form-control  border-0 p-0 textboxheight txtfocus border0 " + spnCls + "' id='" + wmfd_id + "' data-columnname='" + columnname + "'  data-sublov='" + wmfd_get_value_wmfd_id + "' maxlength='" + length + "' autocomplete='off'/>";
                    }
                    else
                    {
                        controls = "<input type='text' class='form-control border-0 p-0 textboxheight txtfocus border0 " + spnCls + "' data-format='" + format + "' data-columnname='" + columnname + "' " + readonlyVal + " id='" + wmfd_id + "' maxlength='" + length + "' autocomplete='off'/>";
                    }
                }
                else if (dataType.Equals("ddl"))
                {
                    // A select element has no readonly attribute, so a read-only dropdown is
                    // written as disabled instead.
                    if (readonlyVal != "")
                    {
                        readonlyVal = "disabled";
                    }
                    controls = "<select class='form-control border-0 p-0 textboxheight txtfocus border0 " + spnCls + "' data-columnname='" + columnname + "' " + readonlyVal + " id='" + wmfd_id + "'>";
                    if (scriptName != "")
                    {
                        DataTable dt = QueryExecuteObject.dataTable(scriptName);
                        if (dt.Rows.Count > 0)
                        {
                            // Columns are taken by position: the first gives each option's value
                            // and the second its text, whatever they are named. The script must
                            // therefore return at least two columns.
                            string val = dt.Columns[0].ColumnName;
                            string text = dt.Columns[1].ColumnName;
                            foreach (DataRow item in dt.Rows)
                            {
                                controls += "<option value='" + item[val].ToString() + "'>" + item[text].ToString() + "</option>";
                            }
                        }
                        else
                        {
                            // An empty result and a missing script both end in the same exception.
                            // It carries the field caption, passes through the catch below and is
                            // thrown again with that message.
                            throw new Exception(wmfd_caption + " - Datasource Is Empty....!");
                        }
                    }
                    else
                    {
                        throw new Exception(wmfd_caption + " - Datasource Is Empty....!");
                    }
                    controls += "</select>";
                }
                else if (dataType.Equals("dtp"))
                {
                    string datte = string.Empty;

                    if (scriptName != "")
                    {
                        DataTable dtscript = QueryExecuteObject.dataTable(scriptName);
                        // Date inputs need the yyyy-MM-dd form, for example 2024-03-05. A first
                        // cell that cannot be converted to a date throws here.
                        datte = dtscript.Rows.Count > 0 ? Convert.ToDateTime(dtscript.Rows[0][0]).ToString("yyyy-MM-dd") : "";
                    }

                    if (datte != "")
                    {
                        controls = "<input type='date' class='form-control border-0 p-0 textboxheight txtfocus border0 " + spnCls + "' data-columnname='" + columnname + "'  " + readonlyVal + " value='" + datte + "' id='" + wmfd_id + "'/>";
                    }
                    else
                    {
                        controls = "<input type='date' class='form-control border-0 p-0 textboxheight txtfocus border0 " + spnCls + "' data-columnname='" + columnname + "'  " + readonlyVal + " id='" + wmfd_id + "'/>";
                    }
                }
                else if (dataType.Equals("chk"))
                {
                    string chkvar = string.Empty;

                    if (scriptName != "")
                    {
                        DataTable dtscript = QueryExecuteObject.dataTable(scriptName);
                        string chkedvalue = dtscript.Rows.Count > 0 ? dtscript.Rows[0][0].ToString() : "";
                        // Only the exact text "1" checks the box. Values such as "True" or "0"
                        // leave it unchecked.
                        chkvar = chkedvalue == "1" ? "checked" : "";

                    }
                    controls = "<input type='checkbox' class='checkboxsettings txtfocus " + spnCls + "' style='margin-left:5px;' data-columnname='" + columnname + "' " + readonlyVal + " " + chkvar + " id='" + wmfd_id + "'>";
                }
            }
            catch (Exception ex)
            {
                // The error is logged before it is rethrown. The caller then receives a plain
                // Exception with the same message.
                WebLog.writeLog(ex, null, null);
                throw new Exception(ex.Message);
            }
            return controls;
        }

        /// <summary>
        /// Returns one li/a pair for a tab header. When tabcount is 1 the li is hidden with
        /// display:none. The anchor always carries aria-selected='true', whichever tab is the
        /// default.
        /// </summary>
        public static string ADDTABControl(DataRow dr, int tabcount)
        {
            System.Text.StringBuilder tabcontrol = new System.Text.StringBuilder();
            try
            {
                string count = tabcount == 1 ? "style='display:none;'" : "";
                tabcontrol.AppendLine("<li class='nav-item' " + count + ">");
                bool isdefaulttab = bool.Parse(dr["wmft_isdefault"].ToString());
                string tabclass = dr["wmft_class_name"].ToString();
                string controlid = dr["wmft_controlid"].ToString();
                string name = dr["wmft_caption"].ToString();
                // Only the default tab gets the active class, placed before the class from
                // wmft_class_name.
                string tabclassname = isdefaulttab ? "nav-link active " + tabclass : "nav-link " + tabclass;
                tabcontrol.AppendLine("<a class='" + tabclassname + "' id='" + controlid + "' aria-selected='true'>");
                tabcontrol.AppendLine(name);
                tabcontrol.AppendLine("</a>");
                tabcontrol.AppendLine("</li>");
            }
            catch (Exception ex)
            {
                WebLog.writeLog(ex, null, null);
                throw new Exception(ex.Message);
            }
            return tabcontrol.ToString();
        }
    }
}
