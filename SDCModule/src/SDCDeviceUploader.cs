/*
 * Walks a tree of drawable menu items, writes each one as an XML element under a "Device" root,
 * and saves the document to disk. GenerateDeviceData is the public entry point. It creates the
 * document and hands each top-level item to GenerateSubNode, then has DDTableToXmlFile write the
 * result. GenerateSubNode recurses into container items and decides how each leaf's value is read.
 * AddXmlSubNode builds every element: one string makes a DIRECTORY, two or three make an ITEM.
 * Item styles that are not handled add nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;

using SDCModule.SDCDrawClass;
using XmasCE.IO.Log;

namespace SDCModule
{
	public static class SDCDeviceUploader
	{
		/// <summary>
		/// Returns null when any argument is null or the array is empty, and callers use that null
		/// to skip children. For example, {"Speed","12","rpm"} gives an ITEM with Item="Speed",
		/// Value="12" and Units="rpm". An empty value or unit string leaves that attribute out.
		/// </summary>
		private static XmlElement AddXmlSubNode(XmlDocument xmlDoc, XmlNode parentNode, string [] nodeData)
		{
			XmlElement childNode = null;
			if(xmlDoc == null || parentNode == null || nodeData == null || nodeData.Length < 1)
			{
				return childNode;
			}

			if(nodeData.Length >= 1)
			{
				try
				{
					if(nodeData.Length == 1)
					{
						childNode = xmlDoc.CreateElement("DIRECTORY");
						childNode.SetAttribute("Item", nodeData[0]);
					}
					else
					{
						childNode = xmlDoc.CreateElement("ITEM");
						childNode.SetAttribute("Item", nodeData[0]);
					}
					if (nodeData.Length >=2 && !string.IsNullOrEmpty(nodeData[1]))
					{
						childNode.SetAttribute("Value", nodeData[1]);
					}
                    if (nodeData.Length >= 3 && !string.IsNullOrEmpty(nodeData[2]))
                    {
                        childNode.SetAttribute("Units", nodeData[2]);
                    }
					parentNode.AppendChild(childNode);
				}
				catch (Exception)
				{
					LogHelper.WriteError(typeof(SDCDeviceUploader), string.Format("Generate xmlNode {0} error", nodeData[0]));
				}	
			}
			return childNode;
		}

		/// <summary>
		/// Returns false without writing if the document or path is missing, or if the drive root
		/// of the path does not exist. Only the root is checked, so a missing subfolder shows up as
		/// an exception from StreamWriter, which is logged and turned into false.
		/// </summary>
		private static bool DDTableToXmlFile(XmlDocument xmlDoc, string xmlFilePath)
		{
			if (xmlDoc == null) return false;
			if (string.IsNullOrEmpty(xmlFilePath)) return false;
			if (!Directory.Exists(Directory.GetDirectoryRoot(xmlFilePath)))
			{
				LogHelper.WriteError(typeof(SDCDeviceUploader), "root not exist " + Directory.GetDirectoryRoot(xmlFilePath));

				return false;
			}

			bool result = false;
			StreamWriter streamWriter = null;
			try
			{
				// The false append flag overwrites any existing file, and UTF8Encoding(false)
				// writes no byte-order mark.
				streamWriter = new StreamWriter(xmlFilePath, false, new UTF8Encoding(false));
				xmlDoc.Save(streamWriter);
				result = true;
			}
			catch(Exception exWriteFile)
			{
				LogHelper.WriteError(typeof(SDCDeviceUploader), "write xml file failed： " + exWriteFile.ToString());
			}
			finally
			{
				if (streamWriter != null)
				{
					streamWriter.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// A null rootMenu still writes a file holding only an empty Device element, and the return
		/// value is the result of that write.
		/// </summary>
		public static bool GenerateDeviceData(SDCDrawMainTable rootMenu, string xmlPath)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement rootNode = xmlDoc.CreateElement("Device");

			xmlDoc.AppendChild(rootNode);
			
			if (rootMenu != null)
			{
				foreach (SDCDrawBase subData in rootMenu.DrawList)
				{
					GenerateSubNode(xmlDoc, rootNode, subData);
				}
			}

			return DDTableToXmlFile(xmlDoc, xmlPath);
		}

		private static void GenerateSubNode(XmlDocument doc, XmlElement parentNode, SDCDrawBase subData)
		{
			switch (subData.DisplayType)
			{
				case menuItemDrawingStyles.mds_window:
				case menuItemDrawingStyles.mds_dialog:
				case menuItemDrawingStyles.mds_page:
				case menuItemDrawingStyles.mds_group:
				case menuItemDrawingStyles.mds_menu:
				case menuItemDrawingStyles.mds_table:
				case menuItemDrawingStyles.mds_tab:
				case menuItemDrawingStyles.mds_parent:
					XmlElement childNode = AddXmlSubNode(doc, parentNode, new string[] { subData.GetLabel() });
					// If the DIRECTORY element could not be made, the whole subtree under this
					// container is skipped.
					if(childNode == null)
					{
						break;
					}
					SDCDrawLayout drawLayout = subData as SDCDrawLayout;
					// FillSelfForTable runs before the loop reads DrawList, and Destroy runs after
					// it. The recursion over children must stay between these two calls.
					drawLayout.FillSelfForTable(subData.SymbolID, new menuHist() {parentStyle = menuItemDrawingStyles.mds_do_not_use });
					foreach (SDCDrawBase subLayout in subData.DrawList)
					{
						GenerateSubNode(doc, childNode, subLayout);
					}
					subData.Destroy(subData.SymbolID);
					break;
				case menuItemDrawingStyles.mds_bitenum:
					string bitenumLabel = subData.GetLabel();
					SDCDrawBitEnum bitEnum = (SDCDrawBitEnum)subData;
					string bitenumStr = string.Empty;
					// The labels of set child bits are joined with "|". For example, if A is set,
					// B is clear and C is set, the string builds as "A|C|" and is trimmed to
					// "A|C". If no bit is set, the ITEM gets no Value attribute.
					if(bitEnum.DrawList != null && bitEnum.DrawList.Count > 0)
					{
						foreach (SDCDrawBase bit in bitEnum.DrawList)
						{
							SDCDrawBit drawBit = bit as SDCDrawBit;
							if (drawBit != null && drawBit.ReadValue())
							{
								bitenumStr += drawBit.GetLabel() + "|";
							}
						}
						if (!string.IsNullOrEmpty(bitenumStr))
						{
							bitenumStr = bitenumStr.Substring(0, bitenumStr.Length - 1);
						}
					}
					else
					{
						// With no child bits, the value is read from the native item through
						// SDCVariable, in a way chosen by its edit control type.
						IntPtr item = bitEnum.GetItem();
						if (item != IntPtr.Zero)
						{
							SDCVariable variable = new SDCVariable(item);
							if (variable != null && variable.InitialVariable() == RETURNCODE.SUCCESS)
							{
								switch(variable.EditControlType)
								{
									case VariableEditControlType.chkComboType:
										{
											List<EnumData> enumList = null;
											uint enumValue = 0;
											if (variable.GetCheckBoxValue(ref enumList, ref enumValue) != RETURNCODE.SUCCESS || enumList == null || enumList.Count <= 0)
											{
												break;
											}
											foreach (EnumData enumData in enumList)
											{
												// For example, an enumValue of 0x5 with entries 0x1,
												// 0x2 and 0x4 selects the first and third
												// descriptions.
												if ((enumValue & enumData.EnumValue) != 0)
												{
													bitenumStr += enumData.DescriptionString + "|";
												}
											}
											if (string.IsNullOrEmpty(bitenumStr))
											{
												break;
											}
											bitenumStr = bitenumStr.Substring(0, bitenumStr.Length - 1);
										}
										break;
									case VariableEditControlType.comboBoxType:
										{
											List<EnumData> enumList;
											// The combo box call writes its display text directly
											// into bitenumStr.
											variable.GetComboBoxValue(out enumList, out bitenumStr);
										}
										break;
								}
							}
						}
					}
					// The ITEM is added even when no value could be read, in which case it carries
					// only the label.
					AddXmlSubNode(doc, parentNode, new string[] { bitenumLabel, bitenumStr }); 
					break;
				case menuItemDrawingStyles.mds_var:
					SDCDrawVariable variableData = subData as SDCDrawVariable;
					if (variableData != null)
					{
						// An SDCDrawVariable has its value and unit split into separate
						// attributes, while other items get only the combined display value.
						AddXmlSubNode(doc, parentNode, new string[] { subData.GetLabel(), variableData.GetDisplayValueWithoutUnit(), variableData.GetUnit() });
					}
					else
					{
						AddXmlSubNode(doc, parentNode, new string[] { subData.GetLabel(), subData.GetDisplayValue() });
					}
					break;
				case menuItemDrawingStyles.mds_bit:
					SDCDrawBit bitData = (SDCDrawBit)subData;
					if (bitData == null)
					{
						break;
					}
					// The bit is written as "1" or "0".
					AddXmlSubNode(doc, parentNode, new string[] { bitData.GetLabel(), bitData.ReadValue() ? "1" : "0" });
					break;
				case menuItemDrawingStyles.mds_edDisp:
					// An edit-display item becomes a DIRECTORY holding one ITEM per display
					// variable, followed by one ITEM per edit variable. Variables whose
					// InitialVariable fails are skipped. A failed GetDisplayList still lets the
					// edit list be processed.
					XmlElement edDispNode = AddXmlSubNode(doc, parentNode, new string[] { subData.GetLabel()});
					if (edDispNode == null)
					{
						break;
					}
					SDCDrawEditDisplay editDisplay = (SDCDrawEditDisplay)subData;
					if (editDisplay == null)
					{
						break;
					}
					List<IntPtr> displayList;
					if (editDisplay.GetDisplayList(out displayList) == RETURNCODE.SUCCESS)
					{
						SDCVariable displayVariable = null;
						foreach (IntPtr item in displayList)
						{
							displayVariable = new SDCVariable(item);
							if (displayVariable.InitialVariable() == RETURNCODE.SUCCESS)
							{
								AddXmlSubNode(doc, edDispNode, new string[] { displayVariable.Label, displayVariable.GetDisplayValue() });
							}
						}
					}

					List<IntPtr> editList;
					if (editDisplay.GetEditList(out editList) != RETURNCODE.SUCCESS)
					{
						break;
					}
					SDCVariable editVariable = null;
					foreach (IntPtr item in editList)
					{
						editVariable = new SDCVariable(item);
						if (editVariable.InitialVariable() == RETURNCODE.SUCCESS)
						{
							AddXmlSubNode(doc, edDispNode, new string[] { editVariable.Label, editVariable.GetDisplayValue() });
						}
					}
					break;
				case menuItemDrawingStyles.mds_index:
				case menuItemDrawingStyles.mds_enum:
					AddXmlSubNode(doc, parentNode, new string[] { subData.GetLabel(), subData.GetDisplayValue() });
					break;
				case menuItemDrawingStyles.mds_methDialog:
				case menuItemDrawingStyles.mds_method:
				case menuItemDrawingStyles.mds_image:
				case menuItemDrawingStyles.mds_scope:
				case menuItemDrawingStyles.mds_separator:
				case menuItemDrawingStyles.mds_newline:
				case menuItemDrawingStyles.mds_constString:
				case menuItemDrawingStyles.mds_grid:
				case menuItemDrawingStyles.mds_template:
				// These styles, and any unlisted ones, produce no XML.
				default:
					break;
			}
		}
	}
}
