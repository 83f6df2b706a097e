/*
 * Runs a page where the user files an intervention request by picking one issue from a fixed list,
 * adding a note and optionally attaching one photo, then sending it all to the remote service.
 * Each visit to the page clears the stored image, and the option rows are built only on the first
 * visit. Taking or picking a photo fills the preview and stores the bytes as base64. Sending
 * checks that an option is chosen and that the base64 text is under the size limit, calls
 * RemoteWebService.saveTicket, and then either shows the returned ticket code or an error alert.
 */
using System;
using System.Collections.Generic;
using dordanix.Models.ResponseModels;
using dordanix.Services;
using dordanix.Tools;
using dordanix.Tools.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace dordanix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Detail_richiesta_intervento : ContentPage
    {

        /// <summary>
        /// Limit in thousands of base64 characters, not bytes of the image: file_too_large compares
        /// imageBase64.Length against 45 * 1000 = 45,000.
        /// </summary>
        private int FILE_SIZE_KILOBYTE_LIMIT=45;
        /// <summary>
        /// Passed as CompressionQuality to both the camera and the gallery picker.
        /// </summary>
        private int COMPRESSION_LEVEL=25;
        /// <summary>
        /// Passed as MaxWidthHeight, together with PhotoSize.MaxWidthHeight, so the longer side of
        /// the photo is scaled to at most 480.
        /// </summary>
        private int MAX_DIMENSION=480;

        /// <summary>
        /// Empty means no image is attached; get_file_size treats "" as size 0, so the size check
        /// passes and "" is sent to saveTicket.
        /// </summary>
        private string imageBase64 = "";
        /// <summary>
        /// Text of the tapped option label, without the bullet; null until a tap, and send_email
        /// refuses to send while it is null.
        /// </summary>
        private string choice;


        private string[] OPTIONS = new string[] { 
                                                "Display spento", 
                                                "Segnale di errore a display",
                                                "Ripartitore distaccato dal radiatore",
                                                "Radiatore sostituito/modificato",
                                                "Altro"
                                                };

        public Detail_richiesta_intervento()
        {
            InitializeComponent();

            // initCrossMedia is async void and is not awaited, so the constructor returns before
            // the media plugin has finished initializing.
            this.initCrossMedia();
    
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallMeOnAppearing.doCallMeOnAppearing();

            // Permission is requested on every appearance; camera and attach check the result
            // separately through permcheck.
            DependencyService.Get<IPermissions>().askPermissionsCamera();

            this.LocationLabel.Text =  App.handleLongTitle(ContextService.current_location_bean.full_name, App.MAX_CHARS_BEFORE_ELLIPSIS);



            //restore editor text color.
            this.editor.TextColor = (Color)Application.Current.Resources["OpaqueBackground"];

            //restore defaults
            this.imageBase64 = "";
            // The image is cleared here, but choice and the highlighted row are kept from the
            // previous visit because initSelect returns early once the rows exist.
            this.initSelect();
        }

        private void initSelect()
        {
            // Guard against OnAppearing running again: without it, both the bullet list and the
            // selectable rows would be added a second time.
            if (this.selectLayout.Children.Count > 0) return;


            int row = 0;
            // Fills optionsWarn with a read-only bullet list of the same options, one row index
            // per option.
            foreach (string option in OPTIONS)
            {
                Label label =new Label()
                {
                    Text = "• " + option,
                    Style = (Style)Resources["doneLabel"]
                };
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 0);

                this.optionsWarn.Children.Add(label);  
                row++;
            }

            row = 0;
            // Each option takes two rows in selectLayout: a 60-high tappable label, then a 2-high
            // separator. Options therefore sit at even rows and even child indexes, e.g. "Altro"
            // at row 8 and separator at row 9.
            foreach (string option in OPTIONS)
            {
                this.selectLayout.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(60)
                });
                View label = this.getSelectVoice(option);
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 0);

                this.selectLayout.Children.Add(label);
                row++;


                ///add a separator
                this.selectLayout.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(2)
                });
               
                Frame separator=  new Frame()
                {
                    Style = (Style)Application.Current.Resources["SeparatorFrame"]
                };                
                this.selectLayout.Children.Add(separator);
                Grid.SetRow(separator, row);
                Grid.SetColumn(separator, 0);

                row++;

            }
        }




        /// <summary>
        /// Builds one tappable row whose text is the bare option, which selectClicked later copies
        /// into choice.
        /// </summary>
        private View getSelectVoice(string voice)
        {
            Label result = new Label()
            {
                Text = voice,
                Style = (Style)Resources["SelectVoice"],
             
            };
 

            TapGestureRecognizer cardTapGestureRecognizer = new TapGestureRecognizer();
            cardTapGestureRecognizer.NumberOfTapsRequired = 1;
            cardTapGestureRecognizer.Tapped += (object sender, EventArgs args) =>
            {
                this.selectClicked(sender,args);
            };

            result.GestureRecognizers.Add(cardTapGestureRecognizer);
            return result;
        }

        public void selectClicked(Object sender, EventArgs e)
        {
            // The index among all children, separators included, is what identifies the tapped row
            // in the loop below.
            int index = this.selectLayout.Children.IndexOf((View)sender);

            this.choice = ((Label)sender).Text;

            // Only Labels are recolored, so the separator Frames keep their style. Exactly one
            // label, the tapped one, gets SelectedVoice and every other label turns transparent.
            foreach (View child in this.selectLayout.Children)
            {
                if (child is Label)
                {
                    ((Label)child).BackgroundColor = this.selectLayout.Children.IndexOf(child) == index ? (Color)Application.Current.Resources["SelectedVoice"] : Color.Transparent;
                }
            }


        }


        void open_menu(object sender, EventArgs e)
        {
            NavigationService.presentMenu(true);
        }


        /// <summary>
        /// The alert is not awaited, so false is returned at once while the message is still
        /// showing.
        /// </summary>
        private bool permcheck()
        {
            bool allow = DependencyService.Get<IPermissions>().hasCameraPermissions();
            if (!allow)
            {
                DisplayAlert(
                    "Acesso alla videocamera non fornito.",
                    "Se non vengono forniti i permessi per utilizzare la videocamera, non sarà possibile inviare un immagine con la richiesta di intervento.",
                    "Ok");
            }

            return allow;
        }


        async void camera(object sender, EventArgs e)
        {
            // Without camera permission, picking from the gallery is blocked as well, since attach
            // makes the same check.
            if (!this.permcheck()) return;

            //take picture
            if (!Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert(
                   "Non supportato",
                   "Il tuo dispositivo non supporta questa funionalità.",
                   "Ok");
                return;
            }

            var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,

                MaxWidthHeight = this.MAX_DIMENSION,
                CompressionQuality = this.COMPRESSION_LEVEL,
                AllowCropping = true,
                ModalPresentationStyle = Plugin.Media.Abstractions.MediaPickerModalPresentationStyle.OverFullScreen
            });

            // A null result means the user cancelled the camera, and nothing on the page changes.
            if (photo != null)
            {
                // The preview gets a stream factory, so storeImage gets its own stream from a
                // separate GetStream call and disposes only that one.
                this.setImageSource(ImageSource.FromStream(() => { return photo.GetStream(); }));
                this.setPreviewVisibility(true);
                this.storeImage(photo.GetStream());
            }
        }


        async void attach(object sender, EventArgs e)
        {
            if (!this.permcheck()) return;
            //pick image
            if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Non supportato", "Il tuo dispositivo non supporta questa funionalità.", "Ok");
                return;
            }

            var selected_file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
            {
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                MaxWidthHeight = this.MAX_DIMENSION,
                CompressionQuality = this.COMPRESSION_LEVEL,

                ModalPresentationStyle = Plugin.Media.Abstractions.MediaPickerModalPresentationStyle.OverFullScreen

            });
            // A null result means the picker was cancelled, and the previous image, if any, stays
            // stored.
            if (selected_file != null)
            {

                this.setImageSource(ImageSource.FromStream(() => { return selected_file.GetStream(); }));
                this.setPreviewVisibility(true);
                this.storeImage(selected_file.GetStream());

            }
           
        }

        private void setImageSource(ImageSource s)
        {
            // The preview source is set only on Android. On other platforms, PhotoImage and
            // photo_image_no_preview are left as they were, though the image is still stored.
            if (Device.RuntimePlatform == Device.Android)
            {
                try
                {
                    this.PhotoImage.Source = s;
                    this.photo_image_no_preview.IsVisible = false;
                }
                catch (Exception)
                {
                    this.PhotoImage.Source = null;
                    this.photo_image_no_preview.IsVisible = true;
                }
            }
        }


        /// <summary>
        /// Reads the whole stream into one array sized from stream.Length, disposes the stream,
        /// stores the base64 text and shows its size. For example, 46,500 base64 characters show as
        /// "46KB (limite 45KB)".
        /// </summary>
        private void storeImage(System.IO.Stream stream)
        {
            byte[] byteData = new byte[stream.Length];
            stream.Read(byteData, 0, Convert.ToInt32(stream.Length));
            stream.Dispose();
            this.imageBase64 = Convert.ToBase64String(byteData);
            // The displayed size is the base64 length divided by 1000, not the byte count of the
            // image.
            this.file_size_current.Text = get_reduced_string_file_size( 1000, "KB") + " (limite " + (this.FILE_SIZE_KILOBYTE_LIMIT).ToString()+"KB)";

            this.setPreviewVisibility(true);
        }


        private async void initCrossMedia()
        {
            await Plugin.Media.CrossMedia.Current.Initialize();

        }


        private int get_file_size()
        {
            if (this.imageBase64 == "")
            {
                return 0;
            }
            else
            {
                return this.imageBase64.Length;
            }
        }

        private string get_reduced_string_file_size(int reduction, string measure)
        {
            int file_size = this.get_file_size();
            // Integer division truncates, e.g. 44,999 / 1000 = 44.
            file_size = file_size / reduction;

            return file_size.ToString() + measure;
        }
        private bool file_too_large()
        {

            DebugService.log(this.get_file_size().ToString());
            DebugService.log((this.FILE_SIZE_KILOBYTE_LIMIT * 1000).ToString());
            // Uses >=, so exactly 45,000 base64 characters is already rejected.
            return this.get_file_size() >= this.FILE_SIZE_KILOBYTE_LIMIT*1000;
        }


        async void send_email(object sender, EventArgs e)
        {
            // With no option chosen, the form is swapped for the message box; restorePage swaps
            // them back.
            if (this.choice == null)
            {
                this.messageBox.IsVisible = true;
                this.formLayout.IsVisible = false;
                return;
            }

            if (this.file_too_large())
            {
                await DisplayAlert(
                "Impossibile procedere",
                "Il file selezionato è troppo grande: " + this.file_size_current.Text,
                "Ok");
                return ;
            }


            WebResponseContent saveTicketResponse = await RemoteWebService.saveTicket( this.choice, this.editor.Text, this.imageBase64);
            if (saveTicketResponse.valid_response)
            {
                this.messageBox.IsVisible = true;
                this.optionsWarn.IsVisible = false;
                this.formLayout.IsVisible = false;
                this.doneButton.IsVisible = false;

                this.messageBoxTitle.Text = "RICHIESTA INVIATA";

                this.messageBoxLabel.Text = "Grazie della tua segnalazione. Sarai contattato al più presto dai nostri tecnici per fissare un appuntamento. "
                                                                        +"Il numero del ticket a te assegnato è il seguente:";


                // The ticket code is taken from the first entry of the parsed response content;
                // for example, an entry "[123]" is shown as "123".
                List<String> lista = new SimpleResponse().load(saveTicketResponse.content);

                Grid theGrid = (Grid)this.messageBoxCode.Parent;

                // Resizes rows 1 to 3 of the grid that contains messageBoxCode, which needs at
                // least four row definitions; row 2 is collapsed to height 0.
                theGrid.RowDefinitions[1] = new RowDefinition()
                {
                    Height = new GridLength(140)

                };
                theGrid.RowDefinitions[2] = new RowDefinition()
                {
                    Height = new GridLength(0)
                };

                theGrid.RowDefinitions[3] = new RowDefinition()
                {
                    Height = new GridLength(50)
                };

                this.messageBoxCode.Text = lista[0].Replace("[","").Replace("]", "");
      
                this.setPreviewVisibility(false);
            }
            else
            {

                String error = AjaxService.GENERAL_ERROR;

                // Any error content containing the text "413" is reported as an image that is too
                // large; every other failure shows the general error.
                if (saveTicketResponse.content.Contains("413"))
                {
                    error = "Attenzione, l'immagine selezionata è troppo grande.";
                }

                this.setPreviewVisibility(false);
                await DisplayAlert(
                        "Errore",
                        error,
                        "Ok");
            }

           
        }


        void restorePage(object sender, EventArgs e)
        {
      
            // Wired to the message box so the user can go back to the form after the no-choice
            // prompt.
            this.messageBox.IsVisible = false;
            this.formLayout.IsVisible = true;

        }

        private void setPreviewVisibility(bool set)
        {
            // Toggles the whole image area, preview and size label together.
            this.image_zone_layout.IsVisible = set;
        }
    }
}
