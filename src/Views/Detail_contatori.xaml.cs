/*
 * Shows one tappable tile per room slot in a two-column grid, with a location title and a dated
 * legend. The slot list is loaded once in the constructor. Each time the page appears, the labels
 * are set and a tile view is built and added for every slot. Tapping a tile reads the slot's full
 * name from the tile's first child, stores it in a static field of
 * Detail_analisi_stagione_in_corso and navigates there. Each tile's image comes from comparing the
 * current and previous values in percentage bands.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using dordanix.Models;
using dordanix.Services;
using dordanix.Tools;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_contatori : ContentPage
    {
        public string Location = string.Empty;

        /// <summary>
        /// Filled in the constructor and may be null, in which case initSlotSection adds no tiles.
        /// </summary>
        List<RoomSlot> roomsSlotList;

        public Detail_contatori()
        {
            InitializeComponent();

            roomsSlotList = DataService.GetRoomSlots();
        }


        void open_menu(object sender, EventArgs e)
        {
            NavigationService.presentMenu(true);
        }

        void refresh(object sender, EventArgs e)
        {
            // The operation is set before navigating, and the second argument names this page as
            // the source of the request.
            LoadingPleaseWaitPage.setOperation(LoadingPleaseWaitPage.UPDATE_BACK);
            NavigationService.navigateAndSetRequest("LoadingPleaseWaitPage", "Detail_contatori");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallMeOnAppearing.doCallMeOnAppearing();

            // The location name is shortened with App.handleLongTitle using
            // App.MAX_CHARS_BEFORE_ELLIPSIS.
            LocationLabel.Text = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);
			LegendDateLabel.Text = "Consumo al: " + ContextService.getFormattedDate();

			// rooms
			initSlotSection();

		}

        void initSlotSection()
        {
            if (roomsSlotList == null) return;

            // The slot's position in the list decides its grid cell.
            foreach (RoomSlot slot in roomsSlotList) 
                addXamlSlot(slot, roomsSlotList.IndexOf(slot));
        }

  

		void addXamlSlot(RoomSlot slot, int index)
		{
			// build a new slot

			View roomSlotView = buildSlot(slot);

			// tap event

			TapGestureRecognizer tap = new TapGestureRecognizer();
			tap.NumberOfTapsRequired = 1;
			tap.Tapped += (sender, args) => slotClicked(sender, args);
			roomSlotView.GestureRecognizers.Add(tap);

			// add to grid
			GridContainer.Children.Add(roomSlotView);

			// get the right row and column
			int i = index / 2;
			// Even indices go to the left column. For example, index 5 gives row 2, column 1.
			int j = index % 2;
			Grid.SetRow(roomSlotView, i);
			Grid.SetColumn(roomSlotView, j);

		}

		/// <summary>
		/// The casts depend on buildSlot's layout: sender is the tile's Grid, and Children[0] is
		/// the zero-height label holding the full, untruncated name, so the target page gets the
		/// whole name even when the title is cut.
		/// </summary>
		void slotClicked(object sender, EventArgs e){
		
			// find the slot type
            Detail_analisi_stagione_in_corso.remote_navigation_Label = ((Label)(((Grid)sender).Children[0])).Text;

			NavigationService.navigateAndSetRequest("Detail_analisi_stagione_in_corso", "Detail_contatori");
		}

		View buildSlot(RoomSlot slot)
		{
			// Grid Vertical

			Grid verticalGrid = new Grid()
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
			};
			// Rows follow the order children are added below. Row 0 has height 0, so the full-name
			// label takes no space on screen.
			verticalGrid.RowDefinitions.Add(new RowDefinition { Height = 0 });
			verticalGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });
			verticalGrid.RowDefinitions.Add(new RowDefinition { Height = 100 });
			verticalGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });
			verticalGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });
			verticalGrid.RowDefinitions.Add(new RowDefinition { Height = 35 });
			verticalGrid.RowDefinitions.Add(new RowDefinition { Height = 2 });

			// check title

			int maxLengthString = 20;
			string printableString = slot.Name;

			// A 25-character name becomes its first 20 characters plus an ellipsis. A name of
			// exactly 20 characters is kept as it is.
			if (printableString.Length > maxLengthString)
			{
				printableString = printableString.Substring(0, maxLengthString) + "…";
			}

			// full name, hidden row

			int currentIndex = 0;

			verticalGrid.Children.Add(new Label
			{
                Text = slot.Name,
			});

			// Count - 1 is the child just added, and currentIndex then advances so each child
			// lands in the next row.
			Grid.SetRow(verticalGrid.Children[verticalGrid.Children.Count - 1], currentIndex);
			Grid.SetColumn(verticalGrid.Children[verticalGrid.Children.Count - 1], 0);
			currentIndex++;

			// title

			verticalGrid.Children.Add(new Label
			{
				Text = printableString,
				Style = (Style)Resources["RoomSlotTitle"],
			});

			Grid.SetRow(verticalGrid.Children[verticalGrid.Children.Count - 1], currentIndex);
			Grid.SetColumn(verticalGrid.Children[verticalGrid.Children.Count - 1], 0);
			currentIndex++;

			// image

			verticalGrid.Children.Add(new Image
			{
				Source = ImageSource.FromResource(getProperSlotIconId(slot.Current, slot.Previous)),
				Style = (Style)Resources["RoomSlotImage"],
			});

			Grid.SetRow(verticalGrid.Children[verticalGrid.Children.Count - 1], currentIndex);
			Grid.SetColumn(verticalGrid.Children[verticalGrid.Children.Count - 1], 0);
			currentIndex++;


			// value
			verticalGrid.Children.Add(new Label
			{
				Text = slot.Current.ToString(),
				Style = (Style)Resources["RoomSlotCurrentValue"],
			});

			Grid.SetRow(verticalGrid.Children[verticalGrid.Children.Count - 1], currentIndex);
			Grid.SetColumn(verticalGrid.Children[verticalGrid.Children.Count - 1], 0);
			currentIndex++;

			// icon
			verticalGrid.Children.Add(new Image
			{
				Source = ImageSource.FromResource("dordanix.Assets.Images.blue_icons.search.png"),
				Style = (Style)Resources["RoomSlotIcon"],
			});

			Grid.SetRow(verticalGrid.Children[verticalGrid.Children.Count - 1], currentIndex);
			Grid.SetColumn(verticalGrid.Children[verticalGrid.Children.Count - 1], 0);
			currentIndex++;


			// value
			verticalGrid.Children.Add(new Label
			{
				Text = "STAG. PREC.: " + slot.Previous.ToString(),
				Style = (Style)Resources["RoomSlotPreviousValue"],
			});

			Grid.SetRow(verticalGrid.Children[verticalGrid.Children.Count - 1], currentIndex);
			Grid.SetColumn(verticalGrid.Children[verticalGrid.Children.Count - 1], 0);
			currentIndex++;

			// separator
			verticalGrid.Children.Add(new Frame
			{
				Style = (Style)Application.Current.Resources["SeparatorFrame"],
			});

			Grid.SetRow(verticalGrid.Children[verticalGrid.Children.Count - 1], currentIndex);
			Grid.SetColumn(verticalGrid.Children[verticalGrid.Children.Count - 1], 0);
			currentIndex++;

			// ok
			return verticalGrid;
		}

		/// <summary>
		/// The bands are relative to oldValue. With oldValue 100: 74 gives g3, 80 gives g2, 95
		/// gives g1, 96 to 104 give equal, 105 gives r1, 110 gives r2 and 125 gives r3. With
		/// oldValue 0, every threshold is 0, so a negative value gives g3, 0 gives equal and a
		/// positive value gives r3.
		/// </summary>
		string getProperSlotIconId(int current, int oldValue)
		{

			string begin = "dordanix.Assets.Images.signal_icon.";
			if (current < oldValue - oldValue * 0.25)
			{
				begin += "g3";
			}
			else if (current < oldValue - oldValue * 0.10)
			{
				begin += "g2";
			}
			else if (current < oldValue - oldValue * 0.04)
			{
				begin += "g1";
			}
			else if (current <= oldValue + oldValue * 0.04)
			{
				begin += "equal";
			}
			else if (current < oldValue + oldValue * 0.10)
			{
				begin += "r1";
			}
			else if (current < oldValue + oldValue * 0.25)
			{
				begin += "r2";
			}
			else
			{
				begin += "r3";
			}


			// The result names an embedded resource under the signal_icon folder, passed to
			// ImageSource.FromResource.
			return begin + ".png";
		}

	}

}
