/*
 * Turns values from Constants, found through the imported services namespace, into Xamarin.Forms
 * Style objects for buttons, labels, entries and a picker. Each public static getter creates one
 * Style for a single control type and fills it with Setters, and no getter depends on another or
 * on any call order. A caller assigns the result to an element's Style property, and the element
 * then takes each setter's value for the property it names. No style uses BasedOn, so setters that
 * many styles share, such as FontFamily and the Center layout options, are written out in each
 * style, and a change to the common look has to be made in every one of them.
 */
using Crowd.Alerting.Services;
using Xamarin.Forms;

namespace Crowd.Alerting.Helpers
{
    /// <summary>
    /// Static catalogue of styles built in code. Every property builds and returns a new Style on
    /// each read, so nothing is cached or shared between callers, and a change one caller makes to
    /// its Style never reaches another. Colours, sizes and the font come from Constants, except
    /// where a style uses Color.* or a literal number, as noted at that style. A value set directly
    /// on an element wins over the setter for the same property here.
    /// </summary>
    public static class AppStyles
    {
        //********** Button ***********

        public static Style Button_BIG_Blue_White
        {
            // Blue fill with white text and the Medium font. The height request is 40. When space
            // runs short, layout may shrink the button, but not below the 25 minimum. A corner
            // radius of 2 gives only slightly rounded corners.
            get
            {
                // Meant for Button and types derived from it. The Label, Entry and Picker styles
                // below are tied to their own control types in the same way. Within each style,
                // every property is set only once, so the order of the setters has no effect.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.White },
					new Setter{Property = Button.MinimumHeightRequestProperty, Value = 25},
					new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.HeightRequestProperty, Value =  40 },
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Medium },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.Blue},
				}
                };
            }
        }


        /// <summary>
        /// White fill with Constants.LightBlue text. It has the same 40 height request, 25 minimum
        /// and Medium font as the filled blue style.
        /// </summary>
        public static Style Button_BIG_White_Blue
        {
            // No border is set, so on a white page the button's edge shows only through its text.
            // Button_MEDIUM_White_LightBlue is the variant that adds a 2-unit border.
            get
            {
                // The setters match Button_BIG_Blue_White except for the colours: LightBlue text
                // where that style has White, and a White fill where it has Blue. A size change
                // made to one must be repeated in the other to keep them alike.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.LightBlue },
					new Setter{Property = Button.MinimumHeightRequestProperty, Value = 25},
					new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.HeightRequestProperty, Value =  40 },
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Medium },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.White},
				}
                };
            }
        }

        /// <summary>
        /// There are no height setters, so the height follows the Big font and the platform's
        /// default padding. With a transparent background, only the text colour sets the button
        /// apart from what lies behind it.
        /// </summary>
        public static Style Button_BIG_Transparent_LightBlue
        {
            // The corner radius of 2 is set, but with a transparent fill and no border there is no
            // visible shape for it to round.
            get
            {
                // Horizontal and vertical Center keep the button at its measured size inside its
                // layout slot instead of stretching it. The tappable area is therefore about the
                // size of the Big text plus the platform padding.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.LightBlue },
					new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.Transparent},
				}
                };
            }
        }

        /// <summary>
        /// Light-blue fill with white text. There is no fixed height, so the button grows with the
        /// Big font.
        /// </summary>
        public static Style Button_BIG_LightBlue_White
        {
            // Unlike the Medium filled buttons above, this one sets neither HeightRequestProperty
            // nor MinimumHeightRequestProperty, so neither the 40 request nor the 25 minimum
            // applies to it.
            get
            {
                // The fill is Constants.LightBlue, while Button_BIG_Blue_White fills with
                // Constants.Blue. The two blues are separate constants and stop matching when only
                // one of them is edited.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.White },
					new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.LightBlue},
				}
                };
            }
        }

		/// <summary>
		/// Constants.LightRed fill with the 40 height request, 25 minimum and Medium font, the same
		/// size as the blue, gray and green filled buttons.
		/// </summary>
		public static Style Button_BIG_Red_White
		{
			// The text stays Constants.White, as on every button here with a coloured fill, so
			// only the background setter tells the red, blue, gray and green variants apart.
			get
			{
				// Constants.LightRed is the fill, not Constants.Red. Label_Red_EXTRASMALL_Left and
				// Label_Red_MEDIUM_CENTER use Constants.Red, so these red buttons and those red
				// labels come from different constants.
				return new Style(typeof(Button))
				{
					Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.White },
						new Setter{Property = Button.MinimumHeightRequestProperty, Value = 25},
						new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
						new Setter{Property = Button.HeightRequestProperty, Value =  40 },
						new Setter{Property = Button.FontSizeProperty, Value = Constants.Medium },
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.BackgroundColorProperty, Value = Constants.LightRed},
				}
				};
			}
		}

		/// <summary>
		/// The gray fill is Constants.LightGray2, the same tone used for the outline in
		/// Button_BIG_Letter_Transparent_LightGray2_Bold.
		/// </summary>
		public static Style Button_BIG_Gray_White
		{
			// The setters match Button_BIG_Red_White one for one apart from the background. Two
			// such buttons placed side by side keep the same height, radius and font.
			get
			{
				// Gray and green are the only fills with a Small variant in this catalogue.
				// Button_BIG_Gray_White_Small pairs with this style.
				return new Style(typeof(Button))
				{
					Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.White },
						new Setter{Property = Button.MinimumHeightRequestProperty, Value = 25},
						new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
						new Setter{Property = Button.HeightRequestProperty, Value =  40 },
						new Setter{Property = Button.FontSizeProperty, Value = Constants.Medium },
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.BackgroundColorProperty, Value = Constants.LightGray2},
				}
				};
			}
		}

		/// <summary>
		/// This differs from Button_BIG_Gray_White only in using Constants.Small. The 40 height
		/// request stays, so the smaller text sits inside the same button height.
		/// </summary>
		public static Style Button_BIG_Gray_White_Small
		{
			// The 25 minimum is kept too, so if layout squeezes the button, the Small text gets
			// the same floor as the Medium-text gray button.
			get
			{
				// With the 40 request unchanged and a smaller font, the space above and below the
				// text grows. A caller that wants a shorter button must set HeightRequest on the
				// element, which overrides the 40 from this style.
				return new Style(typeof(Button))
				{
					Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.White },
						new Setter{Property = Button.MinimumHeightRequestProperty, Value = 25},
						new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
						new Setter{Property = Button.HeightRequestProperty, Value =  40 },
						new Setter{Property = Button.FontSizeProperty, Value = Constants.Small },
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.BackgroundColorProperty, Value = Constants.LightGray2},
				}
				};
			}
		}

		/// <summary>
		/// Constants.LightGreen fill with white text, sized like the other filled buttons (40
		/// requested, 25 minimum).
		/// </summary>
		public static Style Button_BIG_Green_White
		{
			// The four Medium filled colours (blue, red, gray, green) share the same ten setters
			// apart from the background. A shared change, such as a new corner radius, must be
			// made in each getter.
			get
			{
				// Constants.LightGreen is the fill. No style in this file reads any other green
				// constant.
				return new Style(typeof(Button))
				{
					Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.White },
						new Setter{Property = Button.MinimumHeightRequestProperty, Value = 25},
						new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
						new Setter{Property = Button.HeightRequestProperty, Value =  40 },
						new Setter{Property = Button.FontSizeProperty, Value = Constants.Medium },
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.BackgroundColorProperty, Value = Constants.LightGreen},
				}
				};
			}
		}

		/// <summary>
		/// This differs from Button_BIG_Green_White only in using Constants.Small, inside the same
		/// 40 height request.
		/// </summary>
		public static Style Button_BIG_Green_White_Small
		{
			// Keeping the 40 request means a row that mixes this button with
			// Button_BIG_Green_White lines up in height even though the text sizes differ.
			get
			{
				// No width is set anywhere, so under the Center horizontal option the width comes
				// from the text and padding. With Small text, the button is narrower than the
				// Medium green button for the same words.
				return new Style(typeof(Button))
				{
					Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.White },
						new Setter{Property = Button.MinimumHeightRequestProperty, Value = 25},
						new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
						new Setter{Property = Button.HeightRequestProperty, Value =  40 },
						new Setter{Property = Button.FontSizeProperty, Value = Constants.Small },
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.BackgroundColorProperty, Value = Constants.LightGreen},
				}
				};
			}
		}

		/// <summary>
		/// Light-red fill like Button_BIG_Red_White, but with the Big font and no height setters,
		/// so its height follows the text rather than the 40 request.
		/// </summary>
		public static Style Button_BIG_Red_White_SAFENET
		{
			// There are eight setters here against ten in Button_BIG_Red_White. A shared edit to
			// the red buttons therefore has two getters to touch, and the height lines exist only
			// in the other one.
			get
			{
				// The setter list matches Button_BIG_LightBlue_White apart from the fill colour,
				// so the two Big filled buttons size themselves the same way for the same text.
				return new Style(typeof(Button))
				{
				Setters = {
					new Setter{Property = Button.TextColorProperty, Value = Constants.White },
					new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.LightRed},
				}
				};
			}
		}

        /// <summary>
        /// Same as Button_BIG_Transparent_LightBlue except for bold text.
        /// </summary>
        public static Style Button_BIG_Transparent_LightBlue_Bold
        {
            // Bold is the only change from the plain style. Bold glyphs are wider, so under the
            // Center horizontal option this button measures wider for the same text.
            get
            {
                // The text colour, transparent fill and Big size all match
                // Button_BIG_Transparent_LightBlue. Editing the colour in only one of the two
                // leaves the bold and plain versions unlike each other.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.LightBlue},
					new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.Transparent},
				}
                };
            }
        }

        /// <summary>
        /// White bold text with no fill, so whatever lies behind the button is the only contrast
        /// for the text.
        /// </summary>
        public static Style Button_BIG_Transparent_White_Bold
        {
            // The fill comes from Constants.Transparent here, while Button_BIG_Transparent_White
            // uses Color.Transparent, so these two white transparent Big buttons take the same
            // role from different sources.
            get
            {
                // It keeps the corner radius of 2 that Button_BIG_Transparent_White leaves out,
                // and it is bold where that style is plain. Otherwise size, font and layout
                // options match.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.White },
					new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.Transparent},
				}
                };
            }
        }

        /// <summary>
        /// Square outlined button. The text is white, and Constants.LightSugarBlue appears only as
        /// the border. A corner radius of 0 keeps the corners square. The border shows because a
        /// width of 2 is set together with its colour.
        /// </summary>
        public static Style Button_BIG_Letter_Transparent_LightBlue_Bold
        {
            // With white text and no fill, the text is readable only against a background that
            // contrasts with white. Only the LightSugarBlue border remains visible on a white
            // page.
            get
            {
                // Constants.LightSugarBlue is read nowhere else in this file, so a change to that
                // constant shows up among these styles only in this border.
                return new Style(typeof(Button))
                {
                    Setters = {
                    
                    new Setter{Property = Button.TextColorProperty, Value = Constants.White },
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.Transparent},
						new Setter{Property = Button.BorderColorProperty , Value  = Constants.LightSugarBlue},
                        new Setter{Property = Button.BorderWidthProperty , Value = 2 },
                        new Setter{Property = Button.CornerRadiusProperty , Value = 0 },
                }
                };
            }
        }

		/// <summary>
		/// Same square outline as the style above, with the border in Constants.LightGray2.
		/// </summary>
		public static Style Button_BIG_Letter_Transparent_LightGray2_Bold
		{
			// The setter list matches Button_BIG_Letter_Transparent_LightBlue_Bold one for one,
			// with only BorderColorProperty's value different. The two can be swapped on the same
			// button to change just the outline.
			get
			{
				// Switching an element between the two Letter styles at run time replaces all ten
				// setters at once, since assigning a new Style removes the values of the old one.
				return new Style(typeof(Button))
				{
					Setters = {

						new Setter{Property = Button.TextColorProperty, Value = Constants.White },
						new Setter{Property = Button.FontSizeProperty, Value = Constants.Big },
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.BackgroundColorProperty, Value = Constants.Transparent},
						new Setter{Property = Button.BorderColorProperty , Value  = Constants.LightGray2},
						new Setter{Property = Button.BorderWidthProperty , Value = 2 },
						new Setter{Property = Button.CornerRadiusProperty , Value = 0 },
					}
				};
			}
		}

        /// <summary>
        /// The text uses Constants.Blue, not Constants.LightBlue as in the other transparent text
        /// buttons.
        /// </summary>
        public static Style Button_BIG_Transparent_Blue
        {
            // The style is Constants.Blue text on a transparent fill at the Big size with no
            // border, and a corner radius of 2 is still set.
            get
            {
                // Apart from the text colour, the setters match Button_BIG_Transparent_LightBlue
                // one for one, including the plain weight and the radius of 2.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.Blue},
                    new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.Transparent},
				}
                };
            }
        }

		/// <summary>
		/// Medium-size counterpart of Button_BIG_Transparent_Blue. All other setters match.
		/// </summary>
		public static Style Button_MEDIUM_Transparent_Blue
		{
			// With Center layout options and no height request, the button takes its size from its
			// text, so the Medium font makes both the glyphs and the measured button smaller.
			get
			{
				// This is one of three Medium transparent text buttons, in blue, gray and white.
				// None of them sets a border.
				return new Style(typeof(Button))
				{
					Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.Blue},
						new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
						new Setter{Property = Button.FontSizeProperty, Value = Constants.Medium },
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.BackgroundColorProperty, Value = Constants.Transparent},
				}
				};
			}
		}

		/// <summary>
		/// Same as Button_MEDIUM_Transparent_Blue, with the text in Constants.Gray.
		/// </summary>
		public static Style Button_MEDIUM_Transparent_Gray
		{
			// Constants.Gray is also the text colour of the Gray labels, the Gray entries and the
			// picker, so this button's text changes together with them when that constant is
			// edited.
			get
			{
				// The eight setters match Button_MEDIUM_Transparent_Blue except TextColorProperty.
				// A size or font change to one should be mirrored in the other to keep the pair
				// alike.
				return new Style(typeof(Button))
				{
					Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
						new Setter{Property = Button.FontSizeProperty, Value = Constants.Medium },
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.BackgroundColorProperty, Value = Constants.Transparent},
				}
				};
			}
		}

        /// <summary>
        /// There is no CornerRadius setter. The background comes from Color.Transparent rather than
        /// Constants.Transparent, so it does not follow a change to that constant.
        /// </summary>
        public static Style Button_MEDIUM_Transparent_White
        {
            // White text with no fill is readable only on a background that contrasts with white,
            // and the same holds for every White-on-Transparent style here.
            get
            {
                // With the Medium font and no height request, the height is that of the text plus
                // the platform's button padding, as on the other Medium transparent buttons.
                return new Style(typeof(Button))
                {
                    Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.White},
						new Setter{Property = Button.BackgroundColorProperty, Value = Color.Transparent},
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.FontSizeProperty, Value = Constants.Medium},
				}
                };
            }
        }


        /// <summary>
        /// The white fill comes from Color.White, not Constants.White. The text and the 2-unit
        /// border both use Constants.LightBlue, so they change together.
        /// </summary>
        public static Style Button_MEDIUM_White_LightBlue
        {
            // A corner radius of 2 shows here because there is a border and a white fill to round,
            // unlike on the borderless transparent buttons.
            get
            {
                // Button_BIG_White_Blue takes its white from Constants.White, so if that constant
                // is edited, the two white buttons stop matching.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.LightBlue },
					new Setter{Property = Button.BackgroundColorProperty, Value = Color.White},
					new Setter{Property = Button.BorderColorProperty, Value = Constants.LightBlue},
					new Setter{Property = Button.BorderWidthProperty, Value = 2},
					new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Medium},
				}
                };
            }
        }



        /// <summary>
        /// Outlined button with no fill. The text and the 2-unit border share Constants.White,
        /// while the fill is Color.Transparent rather than the Constants value.
        /// </summary>
        public static Style Button_BIG_Transparent_White_White
        {
            // The corner radius of 2 applies to the 2-unit white border and gives it slightly
            // rounded corners, unlike the square Letter outline buttons, which set the radius to
            // 0.
            get
            {
                // There are ten setters, with the Big font and no height request. The outline's
                // height follows the Big text plus padding, and under the Center horizontal option
                // it widens with the text.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.White},
					new Setter{Property = Button.BorderColorProperty, Value = Constants.White},
					new Setter{Property = Button.BorderWidthProperty, Value = 2},
					new Setter{Property = Button.CornerRadiusProperty, Value = 2 },
					new Setter{Property = Button.BackgroundColorProperty, Value = Color.Transparent},
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big},
				}
                };
            }
        }

        /// <summary>
        /// No border and no corner radius. Unlike Button_BIG_White_Blue, it has the Big font and no
        /// height setters, so its height follows the text.
        /// </summary>
        public static Style Button_BIG_White_LightBlue
        {
            // The white fill is Constants.White, while Button_MEDIUM_White_LightBlue and the two
            // XSMALL white buttons use Color.White.
            get
            {
                // The text is Constants.LightBlue on the white fill, the same pair of colours as
                // Button_BIG_White_Blue, so the two share colour edits but not sizes.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.LightBlue },
					new Setter{Property = Button.BackgroundColorProperty, Value = Constants.White},
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big},
				}
                };
            }
        }

        /// <summary>
        /// Borderless white text on Color.Transparent. There is no corner radius and no fixed
        /// height.
        /// </summary>
        public static Style Button_BIG_Transparent_White
        {
            // There are seven setters: text, fill, font family, weight, both layout options and
            // size. Any setting not listed, such as padding or border, keeps the Button default or
            // the value on the element.
            get
            {
                // Compared with Button_BIG_Transparent_White_White, this style lacks only the
                // border colour, border width and corner radius, so it is the same button without
                // the outline.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.White},
					new Setter{Property = Button.BackgroundColorProperty, Value = Color.Transparent},
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Big},
				}
                };
            }
        }

        /// <summary>
        /// Bold Small white text on Color.Transparent, with no border or fixed height.
        /// </summary>
        public static Style Button_SMALL_Transparent_White
        {
            // Among the white transparent buttons without Bold in the name, the Big one is plain,
            // while this Small one and the ExtraSmall one are bold.
            get
            {
                // With no fill, border or height request, the button's size comes only from the
                // Small bold text in Constants.FontFace and the platform padding.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.White},
					new Setter{Property = Button.BackgroundColorProperty, Value = Color.Transparent},
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.FontSizeProperty, Value = Constants.Small},
				}
                };
            }
        }

        /// <summary>
        /// There is no FontAttributes setter, so the weight stays at the Button default unless the
        /// element sets it. The white fill is Color.White, not the Constants value.
        /// </summary>
        public static Style Button_XSMALL_White_Blue
        {
            // The text is Constants.Blue at Constants.ExtraSmall on a white fill, with no corner
            // radius, border or height request.
            get
            {
                // There are six setters, the same count as Button_XSMALL_White_Red and fewer than
                // any other button here, which also leaves CornerRadius at the Button default.
                return new Style(typeof(Button))
                {
                    Setters = {
                    new Setter{Property = Button.TextColorProperty, Value = Constants.Blue},
					new Setter{Property = Button.BackgroundColorProperty, Value = Color.White},
					new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Button.FontSizeProperty, Value = Constants.ExtraSmall},
				}
                };
            }
        }

		/// <summary>
		/// Same as Button_XSMALL_White_Blue, with the text in Constants.LightRed.
		/// </summary>
		public static Style Button_XSMALL_White_Red
		{
			// The red is Constants.LightRed, matching the red filled buttons rather than the
			// Constants.Red used by two of the red labels.
			get
			{
				// Both XSMALL white buttons take their fill from Color.White, so these two stay
				// alike even if Constants.White is edited.
				return new Style(typeof(Button))
				{
					Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.LightRed},
						new Setter{Property = Button.BackgroundColorProperty, Value = Color.White},
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.FontSizeProperty, Value = Constants.ExtraSmall},
				}
				};
			}
		}


		/// <summary>
		/// This differs from Button_SMALL_Transparent_White only in using Constants.ExtraSmall.
		/// </summary>
		public static Style Button_EXTRASMALL_Transparent_White
		{
			// Constants.ExtraSmall is shared with the XSMALL buttons and the EXTRASMALL labels, so
			// a change to it resizes all of them together.
			get
			{
				// It reads Constants.ExtraSmall like the XSMALL buttons, but it has a transparent
				// fill and bold white text where those have a white fill and coloured text.
				return new Style(typeof(Button))
				{
					Setters = {
						new Setter{Property = Button.TextColorProperty, Value = Constants.White},
						new Setter{Property = Button.BackgroundColorProperty, Value = Color.Transparent},
						new Setter{Property = Button.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
						new Setter{Property = Button.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.HorizontalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Button.FontSizeProperty, Value = Constants.ExtraSmall},
				}
				};
			}
		}

        //********** Labels ***********

        public static Style Label_White_BIG_Center
        {
            // Label styles place the text inside the label's own bounds through
            // HorizontalTextAlignment. When the label is no wider than its text, centring has no
            // visible effect.
            get
            {
                // None of the label styles sets HorizontalOptionsProperty, so the label's width
                // comes from the element or its parent. In a vertical StackLayout the default Fill
                // makes the label span the row, and the centring then shows.
                return new Style(typeof(Label))
                {
                    Setters = {
                    new Setter{Property = Label.TextColorProperty, Value = Constants.White},
					new Setter{Property = Label.FontSizeProperty, Value = Constants.Big},
					new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
				}
                };
            }
        }

        /// <summary>
        /// The Constants.Blue background fills the whole label area, so the white text sits on a
        /// blue band as wide as the label is laid out.
        /// </summary>
        public static Style Label_White_BIG_Center_Blue
        {
            // This is one of three label styles that set a background. The other two are the
            // MyPosition styles, which use Constants.LightRed.
            get
            {
                // It equals Label_White_BIG_Center plus the BackgroundColor setter, and the other
                // six setters have the same values.
                return new Style(typeof(Label))
                {
                    Setters = {
                    new Setter{Property = Label.TextColorProperty, Value = Constants.White},
					new Setter{Property = Label.BackgroundColorProperty, Value = Constants.Blue},
					new Setter{Property = Label.FontSizeProperty, Value = Constants.Big},
					new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
				}
                };
            }
        }



        /// <summary>
        /// The text is Constants.Blue at the Big size, centred within the label. The Blue labels at
        /// other sizes below follow the same pattern, with only the size or the alignment changed.
        /// </summary>
        public static Style Label_Blue_BIG_Center
        {
            // Vertical Center places the label in the middle of its slot when the slot is taller
            // than the text, for example in a Grid row of fixed height.
            get
            {
                // The setters are the same as Label_White_BIG_Center except TextColor, which is
                // Constants.Blue here.
                return new Style(typeof(Label))
                {
                    Setters = {
                    new Setter{Property = Label.TextColorProperty, Value = Constants.Blue},
					new Setter{Property = Label.FontSizeProperty, Value = Constants.Big},
					new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
				}
                };
            }
        }


        /// <summary>
        /// Start alignment means the left edge in left-to-right layouts and the right edge in
        /// right-to-left ones. This holds for every Start-aligned label and entry style here.
        /// </summary>
        public static Style Label_Blue_EXTRABIG_Left
        {
            // Constants.ExtraBig is read only by this style, Label_White_EXTRABIG_Center and
            // Label_White_EXTRABIG_Center_Bold.
            get
            {
                // Apart from the ExtraBig size and the Start alignment, the setters are those of
                // Label_Blue_BIG_Center.
                return new Style(typeof(Label))
                {
                    Setters = {
                    new Setter{Property = Label.TextColorProperty, Value = Constants.Blue},
					new Setter{Property = Label.FontSizeProperty, Value = Constants.ExtraBig},
					new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
				}
                };
            }
        }

        /// <summary>
        /// White ExtraBig text, centred and not bold. Label_White_EXTRABIG_Center_Bold is the same
        /// style with FontAttributes.Bold.
        /// </summary>
        public static Style Label_White_EXTRABIG_Center
        {
            // No label style here sets a background except the three noted, so white text like
            // this relies on the page or container behind it for contrast.
            get
            {
                // Vertical Center does not claim extra height in a StackLayout, so the label is as
                // tall as its ExtraBig text.
                return new Style(typeof(Label))
                {
                    Setters = {
                    new Setter{Property = Label.TextColorProperty, Value = Constants.White},
					new Setter{Property = Label.FontSizeProperty, Value = Constants.ExtraBig},
					new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
				}
                };
            }
        }


        /// <summary>
        /// Blue Medium centred text. Label_Blue_MEDIUM_Left is the Start-aligned counterpart, with
        /// its other setters the same.
        /// </summary>
        public static Style Label_Blue_MEDIUM_Center
        {
            // It reads Constants.Medium, the same size the Medium filled buttons use, so label
            // text and that button text keep the same size when the constant changes.
            get
            {
                // Among the Blue labels without Bold in the name, only FontSize and
                // HorizontalTextAlignment vary. Colour, font family, weight and vertical option
                // are the same in each.
                return new Style(typeof(Label))
                {
                    Setters = {
                    new Setter{Property = Label.TextColorProperty, Value = Constants.Blue},
					new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
					new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
				}
                };
            }
        }

        /// <summary>
        /// Blue text at Constants.Small, centred. The Start-aligned version is
        /// Label_Blue_SMALL_Left.
        /// </summary>
        public static Style Label_Blue_SMALL_Center
        {
            // No label style sets LineBreakMode or MaxLines, so wrapping follows the Label default
            // or whatever the element sets.
            get
            {
                // The setters match Label_Blue_MEDIUM_Center except the size, which is
                // Constants.Small.
                return new Style(typeof(Label))
                {
                    Setters = {
                    new Setter{Property = Label.TextColorProperty, Value = Constants.Blue},
					new Setter{Property = Label.FontSizeProperty, Value = Constants.Small},
					new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
					new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
					new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
					new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
				}
                };
            }
        }


		/// <summary>
		/// ExtraSmall blue text, centred. It pairs with Label_Blue_EXTRASMALL_Left, which differs
		/// only in alignment.
		/// </summary>
		public static Style Label_Blue_EXTRASMALL_Center
		{
			// Centring within the label applies to each wrapped line, so multi-line ExtraSmall
			// text is centred line by line.
			get
			{
				// Constants.Blue text with FontAttributes.None and vertical Center, the same base
				// as the other Blue labels without Bold in the name.
				return new Style(typeof(Label))
				{
					Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.Blue},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.ExtraSmall},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
				}
				};
			}
		}

		/// <summary>
		/// With Start alignment, every wrapped line begins at the leading edge, unlike the centred
		/// ExtraSmall blue label.
		/// </summary>
		public static Style Label_Blue_EXTRASMALL_Left
		{
			// The getter takes no argument and touches no field, so it can be called from any page
			// at any time and each call stands on its own.
			get
			{
				// The setters are the same as Label_Blue_EXTRASMALL_Center except
				// HorizontalTextAlignmentProperty, which is Start.
				return new Style(typeof(Label))
				{
					Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.Blue},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.ExtraSmall},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
				}
				};
			}
		}

        /// <summary>
        /// Blue Small text aligned to the start edge. Label_Gray_SMALL_Left is the same style in
        /// Constants.Gray.
        /// </summary>
        public static Style Label_Blue_SMALL_Left
        {
            // As with the other Start labels, the label's own width decides where its leading edge
            // sits, and with no HorizontalOptions setter that width comes from the element or its
            // parent.
            get
            {
                // None of the six setters is a margin or padding, so the spacing around the text
                // comes from the element or its container.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.Blue},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Small},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
				    }
                };
            }
        }


        /// <summary>
        /// Blue Medium text at the start edge, the Start-aligned twin of Label_Blue_MEDIUM_Center.
        /// </summary>
        public static Style Label_Blue_MEDIUM_Left
        {
            // Constants.Medium is also the font size of Label_Black_MEDIUM_Left and
            // Label_Gray_MEDIUM_Left, so these Start-aligned labels share one text size in
            // different colours.
            get
            {
                // FontAttributes.None keeps the weight regular. No bold blue Medium label exists
                // among these styles.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.Blue},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }

        /// <summary>
        /// Renders white text on a Constants.LightRed background. The red is the fill, and the text
        /// is centred within the label.
        /// </summary>
        public static Style Label_Red_MEDIUM_Left_MyPosition
        {
            // This style and Label_Red_MEDIUMBIG_Left_MyPosition are the only labels with
            // VerticalOptions Start. That pins the label to the top of a taller slot instead of
            // the middle.
            get
            {
                // Constants.LightRed is also the fill of the red buttons, so this band and a red
                // button change shade together when that constant is edited.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.White},
                        new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
                        new Setter{Property = Label.BackgroundColorProperty, Value = Constants.LightRed},
                        new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
                        new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
                        new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Start},
                        new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
                    }
                };
            }
        }



        /// <summary>
        /// Same as Label_Red_MEDIUM_Left_MyPosition, at Constants.MediumBig.
        /// </summary>
        public static Style Label_Red_MEDIUMBIG_Left_MyPosition
        {
            // Constants.MediumBig is read here, in Label_Black_MEDIUMBIG_Left and in
            // Label_White_MEDIUMBIG_Center_Normal, and by no button.
            get
            {
                // The LightRed band is taller than in the Medium version for the same text,
                // because the label's height follows its content and no height is set.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.White},
                        new Setter{Property = Label.FontSizeProperty, Value = Constants.MediumBig},
                        new Setter{Property = Label.BackgroundColorProperty, Value = Constants.LightRed},
                        new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
                        new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
                        new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Start},
                        new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
                    }
                };
            }
        }

        /// <summary>
        /// Gray Big centred text. Label_Gray_BIG_Left differs only in Start alignment.
        /// </summary>
        public static Style Label_Gray_BIG_Center
        {
            // Constants.Gray is also the text colour of Button_MEDIUM_Transparent_Gray, the
            // gray-text entries and the picker, so editing it recolours all of them.
            get
            {
                // Apart from colour, the setters match Label_Blue_BIG_Center and
                // Label_White_BIG_Center.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Big},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }

        /// <summary>
        /// Gray Small centred text, the centred twin of Label_Gray_SMALL_Left.
        /// </summary>
        public static Style Label_Gray_SMALL_Center
        {
            // Every Gray label here is regular weight, and there is no bold Gray style.
            get
            {
                // The setters match Label_Blue_SMALL_Center apart from TextColor.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Small},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }

        /// <summary>
        /// Small gray text at the start edge. Label_Blue_SMALL_Left is its Constants.Blue
        /// equivalent.
        /// </summary>
        public static Style Label_Gray_SMALL_Left
        {
            // The Start-aligned Gray labels come in ExtraSmall, Small, Medium and Big, while the
            // centred Gray labels come only in Small and Big.
            get
            {
                // The six setters are the same as Label_Gray_SMALL_Center except
                // TextAlignment.Start.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Small},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }

        /// <summary>
        /// Entry_White_MEDIUM_Left uses the same Constants.Gray and Constants.Medium, so a label in
        /// this style and that entry show text of the same colour and size.
        /// </summary>
        public static Style Label_Gray_MEDIUM_Left
        {
            // Vertical Center keeps the label's measured height in a StackLayout and centres it in
            // a taller Grid cell, as in every label style here except the two MyPosition ones.
            get
            {
                // The setters match Label_Gray_SMALL_Left except FontSize, which reads
                // Constants.Medium.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
                        new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }


        /// <summary>
        /// Big gray text at the start edge, the Start-aligned twin of Label_Gray_BIG_Center.
        /// </summary>
        public static Style Label_Gray_BIG_Left
        {
            // Label_Black_BIG_Left is the same style in Constants.Black, so the two differ only in
            // colour.
            get
            {
                // There are six setters and no BackgroundColor, so the label is drawn over
                // whatever lies behind it.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Big},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
                        new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
                    }
                };
            }
        }


        /// <summary>
        /// ExtraSmall gray text from the start edge. Label_Blue_EXTRASMALL_Left and
        /// Label_Red_EXTRASMALL_Left are the same style in blue and in red.
        /// </summary>
        public static Style Label_Gray_EXTRASMALL_Left
        {
            // The getter reads Constants.Gray, Constants.ExtraSmall and Constants.FontFace each
            // time it runs, so each Style it returns reflects their values at that call.
            get
            {
                // The setters match Label_Gray_SMALL_Left except FontSize, which is
                // Constants.ExtraSmall.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.ExtraSmall},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
                        new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
                    }
                };
            }
        }

        /// <summary>
        /// This style and Label_Red_MEDIUM_CENTER take Constants.Red, while the other red styles
        /// use Constants.LightRed.
        /// </summary>
        public static Style Label_Red_EXTRASMALL_Left
        {
            // ExtraSmall red text aligned to the start edge with regular weight. It has no
            // background, unlike the MyPosition labels.
            get
            {
                // With regular weight and no fill, only the Constants.Red colour sets this text
                // apart from the gray and blue ExtraSmall labels.
                return new Style(typeof(Label))
                {
                    Setters = {
                        new Setter{Property = Label.TextColorProperty, Value = Constants.Red},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.ExtraSmall},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
                        new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }

        /// <summary>
        /// Medium red text centred in the label with no fill. The MyPosition labels show red as a
        /// fill behind white text, while this style shows it as the text colour.
        /// </summary>
        public static Style Label_Red_MEDIUM_CENTER
        {
            // This is the only centred red label at Medium size.
            // Label_LightRed_SMALL_Center_Normal is centred too, but in Constants.LightRed at
            // Small size.
            get
            {
                // The setters match Label_Blue_MEDIUM_Center apart from TextColor.
                return new Style(typeof(Label))
                {
                    Setters = {
                            new Setter{Property = Label.TextColorProperty, Value = Constants.Red},
							new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
							new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
							new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
							new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
							new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
						}
                };
            }
        }


        /// <summary>
        /// Black Big text from the start edge. Label_Black_MEDIUMBIG_Left and
        /// Label_Black_MEDIUM_Left give the same look at the MediumBig and Medium sizes.
        /// </summary>
        public static Style Label_Black_BIG_Left
        {
            // Constants.Black is also the typed-text colour of Entry_White_BIG_Center, so that
            // entry and this label change colour together.
            get
            {
                // The setters are the same as Label_Gray_BIG_Left except TextColor.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.Black},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Big},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }

        /// <summary>
        /// Black MediumBig text at the start edge. It is one of three styles that read
        /// Constants.MediumBig.
        /// </summary>
        public static Style Label_Black_MEDIUMBIG_Left
        {
            // It has no bold and no background, so only the size separates it from the Big and
            // Medium black Start labels.
            get
            {
                // The six setters follow the order used by all the plain labels here, so set
                // beside Label_Black_BIG_Left only the FontSize line differs.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.Black},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.MediumBig},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }

        /// <summary>
        /// Black Medium text at the start edge. Label_Black_MEDIUM_Left_Normal has the same six
        /// setter values.
        /// </summary>
        public static Style Label_Black_MEDIUM_Left
        {
            // Because the two styles hold equal values, an element looks the same with either of
            // them. A change made to only one of them would make them differ.
            get
            {
                // It has the same Medium size and Start alignment as Label_Blue_MEDIUM_Left and
                // Label_Gray_MEDIUM_Left, in Constants.Black.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.Black},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }

        /// <summary>
        /// Black Medium text centred within the label, the centred partner of
        /// Label_Black_MEDIUM_Left.
        /// </summary>
        public static Style Label_Black_MEDIUM_Center
        {
            // Label_Red_MEDIUM_CENTER has the same setters in Constants.Red, so the two differ
            // only in colour.
            get
            {
                // With black text and no background, the label needs a light surface behind it for
                // the text to be read.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.Black},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }

        /// <summary>
        /// Styles ending in _Normal set FontAttributes.None, and those ending in _Bold set
        /// FontAttributes.Bold. All other setters in each pair match.
        /// </summary>
        public static Style Label_White_MEDIUM_Center_Normal
        {
            // White Medium centred text with regular weight. Label_White_MEDIUM_Center_Bold is the
            // bold twin.
            get
            {
                // The setters match Label_White_BIG_Center except FontSize, which is
                // Constants.Medium.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.White},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
				    }
                };
            }
        }

        /// <summary>
        /// White Small text at the start edge in regular weight. Label_White_SMALL_Left_Bold is the
        /// same style with Bold.
        /// </summary>
        public static Style Label_White_SMALL_Left_Normal
        {
            // Among the white labels, Small and Medium each come at both Start and Center
            // alignment, while the Big, MediumBig and ExtraBig white labels are centred only.
            get
            {
                // FontAttributes.None keeps the text regular, and its Bold twin below changes only
                // this value.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.White},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Small},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
				    }
                };
            }
        }


        /// <summary>
        /// White Small bold text at the start edge, the bold twin of Label_White_SMALL_Left_Normal.
        /// </summary>
        public static Style Label_White_SMALL_Left_Bold
        {
            // The bold white labels here are this one and the centred Medium, Big and ExtraBig
            // ones. There is no bold centred Small white label.
            get
            {
                // Bold glyphs take more width, so when the label width is fixed, the same text may
                // wrap sooner in this style than in the Normal one.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.White},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Small},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }

        /// <summary>
        /// White Small centred text in regular weight. Label_White_SMALL_Left_Normal differs only
        /// in Start alignment.
        /// </summary>
        public static Style Label_White_SMALL_Center_Normal
        {
            // Label_LightRed_SMALL_Center_Normal is the same style in Constants.LightRed, and
            // Label_Gray_SMALL_Center is the same in Constants.Gray.
            get
            {
                // The setters match Label_Blue_SMALL_Center except TextColor.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.White},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Small},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }


        /// <summary>
        /// White MediumBig centred text in regular weight, the only white label at
        /// Constants.MediumBig.
        /// </summary>
        public static Style Label_White_MEDIUMBIG_Center_Normal
        {
            // Label_White_MEDIUM_Center_Normal and Label_White_BIG_Center are the same style at
            // the Medium and Big sizes.
            get
            {
                // The white text and FontAttributes.None match the MyPosition labels, but there is
                // no LightRed fill here.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.White},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.MediumBig},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }

        /// <summary>
        /// White Medium text at the start edge in regular weight. Its centred twin is
        /// Label_White_MEDIUM_Center_Normal.
        /// </summary>
        public static Style Label_White_MEDIUM_Left_Normal
        {
            // Label_LightRed_MEDIUM_Left_Normal and Label_Black_MEDIUM_Left_Normal repeat this
            // style in Constants.LightRed and Constants.Black.
            get
            {
                // The six setters follow the shared label order and differ from
                // Label_White_SMALL_Left_Normal only in FontSize.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.White},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }


        /// <summary>
        /// LightRed Small text, centred, in regular weight. It is one of three labels with LightRed
        /// as the text colour, with Label_LightRed_MEDIUM_Left_Normal and
        /// Label_Red_BIG_Center_Bold.
        /// </summary>
        public static Style Label_LightRed_SMALL_Center_Normal
        {
            // Constants.LightRed also fills the red buttons and the MyPosition labels, so this
            // text changes shade with them.
            get
            {
                // The setters match Label_White_SMALL_Center_Normal apart from TextColor.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.LightRed},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Small},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }

        /// <summary>
        /// LightRed Medium text at the start edge in regular weight.
        /// </summary>
        public static Style Label_LightRed_MEDIUM_Left_Normal
        {
            // Compared with Label_Red_MEDIUM_CENTER, it uses Constants.LightRed instead of
            // Constants.Red and Start instead of Center, and keeps the Medium size and regular
            // weight.
            get
            {
                // The setters match Label_White_MEDIUM_Left_Normal except TextColor.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.LightRed},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }

        /// <summary>
        /// It builds a Style with the same values as Label_Black_MEDIUM_Left, so switching an
        /// element between the two changes nothing visible.
        /// </summary>
        public static Style Label_Black_MEDIUM_Left_Normal
        {
            get
            {
                // The setters match Label_Gray_MEDIUM_Left except TextColor, which is
                // Constants.Black.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.Black},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
                };
            }
        }

        /// <summary>
        /// White Medium bold text, centred. Label_White_MEDIUM_Center_Normal is the regular-weight
        /// twin.
        /// </summary>
        public static Style Label_White_MEDIUM_Center_Bold
        {
            // With no fill, the bold white text is drawn straight onto the background. The only
            // labels with their own fill and white text are Label_White_BIG_Center_Blue and the
            // two MyPosition styles.
            get
            {
                // The setters match Label_White_MEDIUM_Center_Normal apart from
                // FontAttributes.Bold.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.White},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }

        /// <summary>
        /// White Big bold centred text. Label_White_BIG_Center is the regular-weight version.
        /// </summary>
        public static Style Label_White_BIG_Center_Bold
        {
            // Label_Red_BIG_Center_Bold and Label_Blue_BIG_Center_Bold repeat this style with
            // LightRed and LightBlue text.
            get
            {
                // The six setters follow the shared label order, and only FontAttributes differs
                // from Label_White_BIG_Center.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.White},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Big},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }

        /// <summary>
        /// White bold centred text at Constants.ExtraBig. Label_White_EXTRABIG_Center is the
        /// regular-weight version.
        /// </summary>
        public static Style Label_White_EXTRABIG_Center_Bold
        {
            // Constants.ExtraBig is read by only three label styles and by no button, so changing
            // it leaves every button untouched.
            get
            {
                // The setters match Label_White_BIG_Center_Bold except FontSize.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.White},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.ExtraBig},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }


        /// <summary>
        /// The text colour is Constants.LightRed.
        /// </summary>
        public static Style Label_Red_BIG_Center_Bold
        {
            // Bold centred text at the Big size in Constants.LightRed, with no background.
            get
            {
                // Aside from TextColor, the setters match Label_White_BIG_Center_Bold.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.LightRed},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Big},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }

        /// <summary>
        /// The text colour is Constants.LightBlue, whereas the other blue label styles use
        /// Constants.Blue.
        /// </summary>
        public static Style Label_Blue_BIG_Center_Bold
        {
            // Bold centred Big text that matches Button_BIG_Transparent_LightBlue_Bold in colour,
            // size and weight.
            get
            {
                // Only TextColor separates it from Label_Red_BIG_Center_Bold and
                // Label_White_BIG_Center_Bold.
                return new Style(typeof(Label))
                {
                    Setters = {
						new Setter{Property = Label.TextColorProperty, Value = Constants.LightBlue},
						new Setter{Property = Label.FontSizeProperty, Value = Constants.Big},
						new Setter{Property = Label.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
						new Setter{Property = Label.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
					}
                };
            }
        }

        //********** Entry ***********

        public static Style Entry_White_BIG_Center
        {
            // Black text on an explicit white background, unlike the other entry styles, which use
            // Constants.Gray for typed text. The field stays white whatever the page colour is.
            get
            {
                // Centred alignment on an Entry applies to both the placeholder and the typed
                // text. With no HorizontalOptions setter, the field's width comes from the element
                // or its parent, and the centring shows only when the field is wider than its
                // text.
                return new Style(typeof(Entry))
                {
                    Setters = {
                        new Setter{Property = Entry.TextColorProperty, Value = Constants.Black},
						new Setter{Property = Entry.BackgroundColorProperty, Value = Constants.White},
						new Setter{Property = Entry.FontSizeProperty, Value = Constants.Big},
						new Setter{Property = Entry.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Entry.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Entry.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Entry.HorizontalTextAlignmentProperty, Value = TextAlignment.Center},
						}
                };
            }
        }


        /// <summary>
        /// Typed text is Constants.Gray. The placeholder colour is not set, so it keeps the
        /// platform default.
        /// </summary>
        public static Style Entry_White_MEDIUM_Left
        {
            // Medium gray text from the start edge on a white field. The Small and centred
            // variants below each differ from it in one setter.
            get
            {
                // The typed text is Constants.Gray on Constants.White, the same colour pair as
                // Picker_White_MEDIUM, so an entry and a picker on one form match in colour.
                return new Style(typeof(Entry))
                {
                    Setters = {
						new Setter{Property = Entry.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Entry.BackgroundColorProperty, Value = Constants.White},
						new Setter{Property = Entry.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Entry.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Entry.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Entry.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Entry.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
						}
                };
            }
        }

		/// <summary>
		/// Small-font counterpart of Entry_White_MEDIUM_Left.
		/// </summary>
		public static Style Entry_White_SMALL_Left
		{
			// Start-aligned Small gray text on white. For the same field at Medium, a caller uses
			// Entry_White_MEDIUM_Left.
			get
			{
				// There are seven setters, including BackgroundColor. None sets a placeholder
				// colour, keyboard or maximum length, so those stay at the Entry default or the
				// element's own value.
				return new Style(typeof(Entry))
				{
					Setters = {
						new Setter{Property = Entry.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Entry.BackgroundColorProperty, Value = Constants.White},
						new Setter{Property = Entry.FontSizeProperty, Value = Constants.Small},
						new Setter{Property = Entry.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Entry.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Entry.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Entry.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
					}
				};
			}
		}

		/// <summary>
		/// Same as Entry_White_MEDIUM_Left, except the text is centred.
		/// </summary>
		public static Style Entry_White_MEDIUM_Center
        {
            // Centred Medium gray text on white, so the typed text starts in the middle and grows
            // outward in both directions as characters are added.
            get
            {
                // Entry_White_FIXEDPHONE_Center has the same setters, with the literal 18 in place
                // of Constants.Medium.
                return new Style(typeof(Entry))
                {
                    Setters = {
						new Setter{Property = Entry.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Entry.BackgroundColorProperty, Value = Constants.White},
						new Setter{Property = Entry.FontSizeProperty, Value = Constants.Medium},
						new Setter{Property = Entry.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Entry.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Entry.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Entry.HorizontalTextAlignmentProperty, Value = TextAlignment.Center}
						}
                };
            }
        }

        /// <summary>
        /// Centred gray text on a white field at a fixed size. Apart from FontSize, it matches
        /// Entry_White_MEDIUM_Center.
        /// </summary>
        public static Style Entry_White_FIXEDPHONE_Center
        {
            // Every setter except the size reads Constants, so colour and font edits still reach
            // this entry.
            get
            {
                // The font size is the literal 18, not a Constants size, so this entry stays at 18
                // when the shared size scale in Constants changes.
                return new Style(typeof(Entry))
                {
                    Setters = {
						new Setter{Property = Entry.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Entry.BackgroundColorProperty, Value = Constants.White},
						new Setter{Property = Entry.FontSizeProperty, Value = 18},
						new Setter{Property = Entry.FontFamilyProperty, Value =  Constants.FontFace},
						new Setter{Property = Entry.FontAttributesProperty, Value = FontAttributes.None},
						new Setter{Property = Entry.VerticalOptionsProperty, Value = LayoutOptions.Center},
						new Setter{Property = Entry.HorizontalTextAlignmentProperty, Value = TextAlignment.Center}
						}
                };
            }
        }

        //********** Picker ***********

		public static Style Picker_White_MEDIUM
        {
            // Only the text and background colours are set. Font family, size and attributes stay
            // at the Picker defaults, so Constants.FontFace does not reach pickers that use this
            // style. The Constants.Gray text matches the Gray entry styles.
            get
            {
                // There are two setters only. VerticalOptions is not set, so the picker keeps its
                // default layout option or the element's own, unlike every entry and label style
                // here, each of which sets Center.
                return new Style(typeof(Picker))
                {
                    Setters = {
						new Setter{Property = Picker.TextColorProperty, Value = Constants.Gray},
						new Setter{Property = Picker.BackgroundColorProperty, Value = Constants.White}
					}
                };
            }
        }

	}
}
