/*
 * Edits the tag items of one category as a scrolling column of TagItem rows above a bottom strip
 * that holds a TagCategoryPrefsChooser. ShowItems rebuilds both panels and subscribes each row's
 * events. The row handlers then add, remove and reorder rows directly in panelTagItem.Controls and
 * re-raise Modified. ItemList reads the rows back from that control collection rather than from
 * itemList. The category color and separator setting are stored only in the chooser.
 */
namespace TagBar.GUI.Preferences {
	using System;
	using System.Drawing;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using TagBar;
	using log4net;
	using Version = VersionChecker.Version;

	public class TagItemManager : System.Windows.Forms.UserControl	{
		private static readonly ILog log = LogManager.GetLogger(typeof(TagItemManager));

		#region GUI

		private System.ComponentModel.Container components = null;

		#endregion GUI

		#region Events

		public event EventHandler Modified;

		#endregion Events

		#region Member variables

		//Data
		private List<TagItem> itemList = new List<TagItem>();
		private Color tagColor = new Color();
		private string tagName = string.Empty;
		//TagCategory
		TagCategoryPrefsChooser prefsChooser = new TagCategoryPrefsChooser();

		//Component
		Panel panelTagItem = new Panel();
		Panel panelTagItemColor = new Panel();

		#endregion Member variables

		#region Constructors

		/// <summary>
		/// Reached only through the public constructor's chaining, so a TagItemManager always has a
		/// tag name.
		/// </summary>
		private TagItemManager () {
			InitializeComponent();
		}

		public TagItemManager (String tagName) : this() {
			this.tagName = tagName;
		}

		#endregion Constructors

		#region Properetys

		public string TagName {
			set { tagName = value; }
			get { return tagName; }
		}
               
		/// <summary>
		/// Only controls whose exact type is TagItem count. Rows with an empty name are skipped
		/// silently. Rows with an empty value are skipped with a warning, unless their submit type
		/// is one of the two remove specials. A duplicate, as judged by SimpleTagItem's equality,
		/// is logged and dropped, so the one with the lower control index is kept. With Dock Top, a
		/// higher index lays out nearer the top, so Reverse returns the rows from top to bottom.
		/// </summary>
		public List<SimpleTagItem> ItemList {
			get {
				List<SimpleTagItem> returnList = new List<SimpleTagItem>();
				foreach(Control ctrl in panelTagItem.Controls) {
					if(ctrl.GetType() == typeof(TagItem)) {
						TagItem item = (TagItem)ctrl;
						if(item.TagItemName.Equals(string.Empty) == false) {
							if(item.TagItemValue.Equals(string.Empty) && item.SubmitType != SubmitType.Special_RemoveKey  && item.SubmitType != SubmitType.Special_RemoveValue) {
								log.Warn("An item without its value can't be saved. submit type=" + item.SubmitType);
							} else {
								SimpleTagItem toSave = new SimpleTagItem(TagName, item.TagItemName, item.TagItemValue, item.SubmitType, item.TagMode);
								if(returnList.Contains(toSave) == true) {
									log.Warn("List already contains a tag item for submit type=" + item.SubmitType + ", tag mode=" + item.TagMode + ", category=" + TagName + ", display name=" + item.TagItemName);
								} else {
									returnList.Add(toSave);
								}
							}
						}
					}
				}
				returnList.Reverse();
				return returnList;
			}
		}
		      
		public Color TagItemColor {
			set {
				prefsChooser.PanelColor = value;
			}
			get {
				return prefsChooser.PanelColor;
			}
		}

		public bool ShowSeparators {
			set {
				prefsChooser.ShowSeparators = value;
			}
			get {
				return prefsChooser.ShowSeparators;
			}
		}
		#endregion Properetys

		#region Public methodes

		/// <summary>
		/// Reaches every row in itemList, including rows added later through item_AddListItem.
		/// </summary>
		public void UpdateList() {
			foreach(TagItem item in itemList) {
				item.UpdateList();
			}
		}

		/// <summary>
		/// Replaces all content. The panels are recreated, and the given rows are re-parented and
		/// subscribed once. The old panels are disposed with the rows that were not given again.
		/// </summary>
		public  void ShowItems(List<TagItem> itemList, Color tagColor, bool showSeparators) {
			this.itemList = itemList;
			this.tagColor = tagColor;
			ShowSeparators = showSeparators;
			Panel oldPanelTagItem = panelTagItem;
			Panel oldPanelTagItemColor = panelTagItemColor;
			// Clear only detaches the old panels. They are disposed at the end, after the reused
			// rows and the chooser have moved to the new panels.
			this.Controls.Clear();

			#region Create Controls to Add

			panelTagItem = new Panel();
			panelTagItem.Dock = DockStyle.Fill;
			panelTagItem.AutoScroll = true;

			panelTagItemColor = new Panel();
			panelTagItemColor.Dock = DockStyle.Bottom;
			panelTagItemColor.Height = 56;
                      
			#endregion Create Controls to Add

			#region TagItems

			// Rows are added in list order, so with Dock Top the first item in the list ends up at
			// the bottom.
			foreach(TagItem item in itemList) {
				#region TagItem Events

				// Removing a handler before adding it keeps a row that is shown again from being
				// subscribed twice. Removing a handler that is not subscribed has no effect.
				item.Modified -= new System.EventHandler(item_Modified);
				item.Modified += new System.EventHandler(item_Modified);
				item.AddListItem -= new AddListItemEventHandler(item_AddListItem);
				item.AddListItem += new AddListItemEventHandler(item_AddListItem);
				item.RemoveListItem -= new RemoveListItemEventHandler(item_RemoveListItem);
				item.RemoveListItem += new RemoveListItemEventHandler(item_RemoveListItem);
				item.MoveItemUp -= new MoveItemUpEventHandler(item_MoveItemUp);
				item.MoveItemUp += new MoveItemUpEventHandler(item_MoveItemUp);
				item.MoveItemDown -= new MoveItemDownEventHandler(item_MoveItemDown);
				item.MoveItemDown += new MoveItemDownEventHandler(item_MoveItemDown);

				#endregion TagItem Events
				
				item.Dock = DockStyle.Top;
				panelTagItem.Controls.Add(item);				
			}

			#endregion TagItems

			#region TagCategory

			prefsChooser.Dock = DockStyle.Fill;
			prefsChooser.PanelColor = this.tagColor;

			#region Category Events

				// Same remove-then-add pattern, because the same chooser is wired again on every
				// call.
				prefsChooser.PropertiesChanged -= new System.EventHandler(item_Modified);
				prefsChooser.PropertiesChanged += new System.EventHandler(item_Modified);

				#endregion Category Events

			panelTagItemColor.Controls.Add(prefsChooser);
			#endregion TagCategory
			
			
			this.Controls.Add(panelTagItem);
			this.Controls.Add(panelTagItemColor);
			// Adding the rows and the chooser to the new panels took them out of the old ones.
			// Disposing the old panels therefore destroys only the rows that were not passed in
			// again.
			oldPanelTagItem.Dispose();
			oldPanelTagItemColor.Dispose();
			
			
		}

		#endregion Public methodes
     

		#region Events

		#region Strip Events

		private void item_Modified(object sender, System.EventArgs e) {		
			if(Modified != null) {
				// The sender passed on is a new object, not the row or this control.
				Modified(new object(), new EventArgs());
			}
		}

		private void item_MoveItemUp(object sender, System.EventArgs e) {
			TagItem item = null;
			if(sender is TagItem) {
				item = (TagItem)sender;
			} else {
				throw new ParameterException("item_MoveItemDown must be accessed by a TagItem");
			}

			// Index +1 moves the row one place up on screen. Example: with 3 rows, the row at
			// index 1 moves to 2. A row already at Count-1 is the top row, so nothing changes and
			// Modified is not raised.
			int sourcePosition = panelTagItem.Controls.IndexOf(item);
			int targetPosition = sourcePosition + 1;

			if(sourcePosition != panelTagItem.Controls.Count - 1) {
				panelTagItem.Controls.SetChildIndex(item, targetPosition);

				if(Modified != null) {
					Modified(new object(), new EventArgs());
				}
			}
		}

		private void item_MoveItemDown(object sender, System.EventArgs e) {
			TagItem item = null;
			if(sender is TagItem) {
				item = (TagItem)sender;
			} else {
				throw new ParameterException("item_MoveItemDown must be accessed by a TagItem");
			}

			// Index 0 is the bottom row, so that row cannot move down and Modified is not raised.
			int sourcePosition = panelTagItem.Controls.IndexOf(item);
			int targetPosition = sourcePosition - 1;
			
			if(sourcePosition != 0) {
				panelTagItem.Controls.SetChildIndex(item, targetPosition);

				if(Modified != null) {
					Modified(new object(), new EventArgs());
				}
			}
		}

		private void item_RemoveListItem(object sender, System.EventArgs e) {
			// At least one row is always kept. Disposing a row also removes it from the panel, so
			// ItemList no longer sees it.
			if(panelTagItem.Controls.Count > 1) {
				TagItem item = ((TagItem)sender);
				item.Dispose();

				if(Modified != null) {
					Modified(new object(), new EventArgs());
				}
			}
		}

		private void item_AddListItem(object sender, System.EventArgs e) {
			TagItem item = new TagItem();
		
			// The new row takes the sender's index, which pushes the sender to index+1. With Dock
			// Top, the new row therefore appears directly below the sender. Example: sender at 2
			// gives new row 2 and sender 3.
			int position = panelTagItem.Controls.IndexOf((TagItem)sender);
			
			item.Dock = DockStyle.Top;
			item.AddListItem += new AddListItemEventHandler(item_AddListItem);
			item.RemoveListItem += new RemoveListItemEventHandler(item_RemoveListItem);
			item.MoveItemUp += new MoveItemUpEventHandler(item_MoveItemUp);
			item.MoveItemDown += new MoveItemDownEventHandler(item_MoveItemDown);
			item.Modified += new EventHandler(item_Modified);
			item.Select();

			// The control is hidden while the row sits at the end of the collection and is then
			// moved to its index, so the interim position is not drawn.
			this.Visible = false;

			panelTagItem.Controls.Add(item);
			panelTagItem.Controls.SetChildIndex(item, position );
			
			this.Visible = true;

			// Adding to itemList lets UpdateList reach the new row.
			itemList.Add(item);
		}

		#endregion Strip Events

		#endregion Events

		#region GUI

		/// <summary>
		/// components stays null, so the rows and panels are disposed through base.Dispose
		/// disposing the child controls.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// TagItemManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "TagItemManager";
			this.ResumeLayout(false);
		}

		#endregion GUI

	}
}
