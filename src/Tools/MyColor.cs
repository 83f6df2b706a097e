/*
 * Holds a colour as integer channels and converts it to a Xamarin.Forms Color by dividing each
 * channel by 255; alpha defaults to 255, fully opaque.
 */
using Xamarin.Forms;

namespace dordanix.Tools {
    class MyColor {
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public int A { get; set; }

        public MyColor(int r, int g, int b) {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = 255;
        }
        public MyColor(int r, int g, int b, int alpha) {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = alpha;
        }

        public Color asColor() {
            // A channel of 128 becomes about 0.502; values outside 0–255 are passed on without
            // checks.
            return new Color((double)R/255,(double)G/255,(double)B/255,(double)A/255);
        }
    }
}
