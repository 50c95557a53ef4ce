/*
 * Serves an XML file by copying it node by node through an XmlTextReader/XmlTextWriter pair,
 * localizing text and attribute values on the way. When the root element is in the list namespace,
 * column add and remove extensions for the owning editor, view and control are collected. Added
 * columns are then written before the column whose id matches their insertbefore value, removed
 * columns are skipped, and additions that never matched are written just before the columns
 * element closes. The owning editor is the one whose mapped folder contains the file, and its URL
 * also rewrites "~/" in filter-bar view URLs. The last-modified time includes the configuration,
 * because extensions live there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Tridion.Web.UI.Core.Analytics;

namespace Tridion.Web.UI.Core
{
	class CachedXmlFile : CachedFile
	{
		/// <summary>
		/// Set together with _editor by the Editor lookup, and stays null until that lookup runs.
		/// </summary>
		private string _editorUrl;
		private string _editor;
		private string _view, _control;

		internal CachedXmlFile(string path, string view, string control) : base(path)
		{
			_view = view;
			_control = control;
		}

		protected override string makeFileComment(string text)
		{
			return string.Format("<!-- {0} -->\r\n", text);
		}

		/// <summary>
		/// Returns the later of the file's time and the configuration's time, so changed extensions
		/// invalidate the cached XML.
		/// </summary>
		public override DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
		{
			DateTime fileLastModifiedTime = base.GetLastModifiedTime(resourceType, checkedResources);
			DateTime configurationLastModifiedTime = ConfigurationManager.LastModifiedTime;
			return fileLastModifiedTime > configurationLastModifiedTime ? fileLastModifiedTime : configurationLastModifiedTime;
		}

		protected override string PreprocessContents(string contents, bool debug)
		{

			// Null or empty contents are returned untouched.
			if (!string.IsNullOrEmpty(contents))
			{
				Dictionary<string, List<XmlElement>> extendedListsDictionary = null;
				List<string> removedListColumnsList = null;

				// pre-process list-definitions for service extensions
				List<XmlElement> elements;
				using (TextWriter stream = new StringWriter())
				{
					using (XmlTextWriter xWriter = new XmlTextWriter(stream))
					{
						using (StringReader sReader = new StringReader(contents))
						{
							using (XmlTextReader xReader = new XmlTextReader(sReader))
							{
								// With no resolver, external DTDs and entities are not loaded
								// while reading.
								xReader.XmlResolver = null;
								xReader.MoveToContent();

								// Each case writes the current node, and the shared Read at the
								// bottom moves on. The removed-column branch calls Skip and
								// continues instead, because Skip has already moved past the
								// subtree.
								while (!xReader.EOF)
								{
									switch (xReader.NodeType)
									{
										case XmlNodeType.Element:
											// check if this is some element we need to process, i.e. a list-definition
											if (xReader.Depth == 0 && xReader.NamespaceURI == "http://www.sdltridion.com/2009/GUI/extensions/List")
											{
												elements = ExtensibilityUtils.GetAddExtensions(Editor, _view, _control, "lists");
												if (elements.Count > 0)
												{
													extendedListsDictionary = new Dictionary<string, List<XmlElement>>();
													foreach (XmlElement list in elements)
													{
														// Groups additions by insertbefore. An extension
														// without that attribute gets the key "" and is
														// written at the end of columns, unless a column has
														// an empty id. For example, two extensions with
														// insertbefore="Title" are both written before the
														// Title column.
														string insertBefore = list.GetAttribute("insertbefore");
														List<XmlElement> listCols;
														if (!extendedListsDictionary.TryGetValue(insertBefore, out listCols))
														{
															listCols = extendedListsDictionary[insertBefore] = new List<XmlElement>();
														}
														listCols.Add(list);
													}
												}
												elements = ExtensibilityUtils.GetRemoveExtensions(Editor, _view, _control, "lists");
												if (elements.Count > 0)
												{
													removedListColumnsList = new List<string>();
													foreach (XmlElement list in elements)
													{
														string id = list.GetAttribute("id");
														if (!removedListColumnsList.Contains(id))
														{
															removedListColumnsList.Add(id);
														}
													}
												}
											}
											else if (xReader.LocalName == "column" && xReader.NamespaceURI == "http://www.sdltridion.com/2009/GUI/extensions/List")
											{
												// Pending additions are written before this column
												// even if the column itself is then removed. Their
												// key is deleted so they are not written again at
												// the end.
												string id = xReader.GetAttribute("id");
												if (extendedListsDictionary != null && extendedListsDictionary.TryGetValue(id, out elements))
												{
													foreach (XmlElement ext in elements)
													{
														XmlNodeList extColumns = ext.SelectNodes("ext:listDefinition/ext:columns/list:column", ConfigurationManager.NamespaceManager);
														foreach (XmlElement node in extColumns)
														{
															WriteFragment(node.OuterXml, xWriter);
														}
													}
													extendedListsDictionary.Remove(id);
													if (extendedListsDictionary.Count == 0)
													{
														// Going back to null means the columns-end step has
														// nothing left to add.
														extendedListsDictionary = null;
													}
												}
												if (removedListColumnsList != null && removedListColumnsList.Remove(id))
												{
													if (removedListColumnsList.Count == 0)
													{
														removedListColumnsList = null;
													}
													xReader.Skip();
													continue;
												}
											}
											xWriter.WriteStartElement(xReader.Prefix, xReader.LocalName, xReader.NamespaceURI);
											// Write the element attributes
											if (xReader.HasAttributes)
											{
												// True only for a filterbarView element in the list
												// namespace. Only its unqualified url attribute gets
												// the editor URL.
												bool garletorListFilterBarView = string.Equals(xReader.NamespaceURI, "http://www.sdltridion.com/2009/GUI/extensions/List", StringComparison.Ordinal) && (string.Equals(xReader.LocalName, "filterbarView", StringComparison.Ordinal));
												xReader.MoveToFirstAttribute();
												do
												{
													string attrName = xReader.LocalName;
													string attrNamespace = xReader.NamespaceURI;
													string attrValue = xReader.Value;

													// Prepare URLs to application templates
													if (garletorListFilterBarView &&
														string.Equals(attrName, "url", StringComparison.Ordinal) &&
														string.IsNullOrEmpty(attrNamespace) &&
														attrValue.StartsWith("~/", StringComparison.Ordinal))
													{
														// Replace changes every "~/" in the value. For
														// example, "~/Views/a.aspx" with editor URL
														// "/Editors/A/" becomes "/Editors/A/Views/a.aspx".
														attrValue = attrValue.Replace("~/", EditorUrl);
													}
													xWriter.WriteAttributeString(xReader.Prefix, attrName, attrNamespace, StringsLocalizationManager.Localize(attrValue));
												} while (xReader.MoveToNextAttribute());

												// Return to the element
												xReader.MoveToElement();
											}
											// A self-closing element produces no EndElement node,
											// so it is closed here. A self-closing columns element
											// receives all pending additions first.
											if (xReader.IsEmptyElement)
											{
												if (extendedListsDictionary != null &&
													String.Equals(xReader.NamespaceURI, "http://www.sdltridion.com/2009/GUI/extensions/List", StringComparison.Ordinal) &&
													String.Equals(xReader.LocalName, "columns", StringComparison.Ordinal))
												{
													foreach (List<XmlElement> exts in extendedListsDictionary.Values)
													{
														foreach (XmlElement ext in exts)
														{
															XmlNodeList extColumns = ext.SelectNodes("ext:listDefinition/ext:columns/list:column", ConfigurationManager.NamespaceManager);
															foreach (XmlElement node in extColumns)
															{
																WriteFragment(node.OuterXml, xWriter);
															}
														}
													}
													extendedListsDictionary = null;
												}
												xWriter.WriteEndElement();
											}
											break;

										// At the end of columns, additions whose insertbefore
										// matched no column are written before the close tag.
										case XmlNodeType.EndElement:
											// close node
											if (extendedListsDictionary != null &&
												String.Equals(xReader.LocalName, "columns", StringComparison.Ordinal) &&
												String.Equals(xReader.NamespaceURI, "http://www.sdltridion.com/2009/GUI/extensions/List", StringComparison.Ordinal))
											{
												foreach (List<XmlElement> exts in extendedListsDictionary.Values)
												{
													foreach (XmlElement ext in exts)
													{
														XmlNodeList extColumns = ext.SelectNodes("ext:listDefinition/ext:columns/list:column", ConfigurationManager.NamespaceManager);
														foreach (XmlElement node in extColumns)
														{
															WriteFragment(node.OuterXml, xWriter);
														}
													}
												}
												extendedListsDictionary = null;
											}

											xWriter.WriteEndElement();
											break;

										case XmlNodeType.CDATA:
											xWriter.WriteCData(xReader.Value);
											break;

										case XmlNodeType.Comment:
											xWriter.WriteComment(xReader.Value);
											break;

										case XmlNodeType.DocumentType:
											// Only the document type name is copied; public and
											// system identifiers and any internal subset are
											// dropped.
											xWriter.WriteDocType(xReader.Name, null, null, null);
											break;

										case XmlNodeType.EntityReference:
											xWriter.WriteEntityRef(xReader.Name);
											break;

										case XmlNodeType.ProcessingInstruction:
											xWriter.WriteProcessingInstruction(xReader.Name, xReader.Value);
											break;

										case XmlNodeType.SignificantWhitespace:
											xWriter.WriteWhitespace(xReader.Value);
											break;

										case XmlNodeType.Text:
											xWriter.WriteString(StringsLocalizationManager.Localize(xReader.Value));
											break;

										case XmlNodeType.Whitespace:
											xWriter.WriteWhitespace(xReader.Value);
											break;

									}
									xReader.Read();
								}
								xWriter.Flush();

								// overwrite contents
								contents = stream.ToString();
							}
						}
					}
				}
			}

			// and return the final content
			return contents;
		}

		/// <summary>
		/// Copies one serialized element with the same localization, but with no list-extension
		/// handling.
		/// </summary>
		private void WriteFragment(string xml, XmlTextWriter xWriter)
		{
			if (!string.IsNullOrEmpty(xml))
			{
				using (StringReader sReader = new StringReader(xml))
				{
					using (XmlTextReader xReader = new XmlTextReader(sReader))
					{
						xReader.MoveToContent();

						while (!xReader.EOF)
						{
							switch (xReader.NodeType)
							{
								case XmlNodeType.Element:
									xWriter.WriteStartElement(xReader.Prefix, xReader.LocalName, xReader.NamespaceURI);
									// Write the element attributes
									if (xReader.HasAttributes)
									{
										xReader.MoveToFirstAttribute();
										do
										{
											string attrName = xReader.LocalName;
											string attrNamespace = xReader.NamespaceURI;
											string attrValue = xReader.Value;
											xWriter.WriteAttributeString(xReader.Prefix, attrName, attrNamespace, StringsLocalizationManager.Localize(attrValue));
										} while (xReader.MoveToNextAttribute());

										// Return to the element
										xReader.MoveToElement();
									}
									if (xReader.IsEmptyElement)
									{
										xWriter.WriteEndElement();
									}
									break;

								case XmlNodeType.EndElement:
									xWriter.WriteEndElement();
									break;

								case XmlNodeType.CDATA:
									xWriter.WriteCData(xReader.Value);
									break;

								case XmlNodeType.Comment:
									xWriter.WriteComment(xReader.Value);
									break;

								case XmlNodeType.DocumentType:
									xWriter.WriteDocType(xReader.Name, null, null, null);
									break;

								case XmlNodeType.EntityReference:
									xWriter.WriteEntityRef(xReader.Name);
									break;

								case XmlNodeType.ProcessingInstruction:
									xWriter.WriteProcessingInstruction(xReader.Name, xReader.Value);
									break;

								case XmlNodeType.SignificantWhitespace:
									xWriter.WriteWhitespace(xReader.Value);
									break;

								case XmlNodeType.Text:
									xWriter.WriteString(StringsLocalizationManager.Localize(xReader.Value));
									break;

								case XmlNodeType.Whitespace:
									xWriter.WriteWhitespace(xReader.Value);
									break;

							}
							xReader.Read();
						}
					}
				}
			}
		}

		public override string ContentType
		{
			get { return "application/xml"; }
		}


		/// <summary>
		/// Finds the first configured editor whose mapped folder is a case-insensitive prefix of
		/// the file path. If none matches, it caches "" so the search runs only once.
		/// </summary>
		private string Editor
		{
			get
			{
				if (_editor == null)
				{
					XmlNodeList editors = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:editors/cfg:editor/@name");
					foreach (XmlAttribute editorName in editors)
					{
						string name = editorName.Value;
						string editorUrl = ConfigurationManager.GetEditorUrl(name);
						string mappedPath = Utils.MapPath(editorUrl);
						if (_path.StartsWith(mappedPath, StringComparison.InvariantCultureIgnoreCase))
						{
							_editorUrl = editorUrl;
							_editor = name;
							break;
						}
					}
					if (_editor == null)
					{
						_editor = "";
					}
				}
				return _editor;
			}
		}

		/// <summary>
		/// Reading Editor fills _editorUrl when a match exists. With no matching editor it becomes
		/// "", so "~/" is then simply removed.
		/// </summary>
		private string EditorUrl
		{
			get
			{
				if ((_editorUrl == null) && String.IsNullOrEmpty(Editor))
				{
					_editorUrl = "";
				}
				return _editorUrl;
			}
		}
	}
}
