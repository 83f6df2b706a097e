/*
 * Fills a page with title and value rows taken from shared ContextService state each time the page
 * appears. OnAppearing sets the header labels, removes rows left from an earlier appearance, then
 * hands the first-page list to initDataFiller, which adds one getVoiceView row per entry.
 */
using System;
using System.Collections.Generic;
using dordanix.Models;
using dordanix.Services;
using dordanix.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Detail_consumo_corrente_diretta : ContentPage
	{
		public Detail_consumo_corrente_diretta()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			CallMeOnAppearing.doCallMeOnAppearing();
			LocationLabel.Text = App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);
			LegendDateLabel.Text = "Lettura al: " + ContextService.getFormattedDate();
			List<LabelValue> firstPageData = ContextService.diretta_data.FirstPageData;
			// OnAppearing runs every time the page is shown again, so without this clear the rows
			// from each visit would pile up.
			if (data_filler.Children.Count != 0)
			{
				data_filler.Children.Clear();
			}
			initDataFiller(firstPageData);
		}

		private void initDataFiller(List<LabelValue> datas)
		{
			foreach (LabelValue data in datas)
			{
				// Rows keep the list's order, and an empty list leaves the container empty.
				data_filler.Children.Add(getVoiceView(data.Label, data.stringValue));
			}
		}

		private StackLayout getVoiceView(string title, string value)
		{
			StackLayout stackLayout = new StackLayout
			{
				Spacing = 0,
				Orientation = StackOrientation.Vertical
			};
			Label titleLabel = new Label
			{
				Text = title,
				Style = (Style)Resources["ConsumoCorrenteDirettaTitle"]
			};
			Label valueLabel = new Label
			{
				Text = value,
				Style = (Style)Resources["ConsumoCorrenteDirettaValue"]
			};
			stackLayout.Children.Add(titleLabel);
			stackLayout.Children.Add(valueLabel);
			// The separator style comes from application-wide resources, while both label styles
			// come from this page's own resources.
			stackLayout.Children.Add(new Frame
			{
				Style = (Style)Application.Current.Resources["SeparatorFrame"],
				HeightRequest = 2
			});
			return stackLayout;
		}

		private void open_menu(object sender, EventArgs e)
		{
			// Ignores the sender and event arguments and only asks NavigationService to present
			// the menu.
			NavigationService.presentMenu(true);
		}
	}
}
