/*
 * A WPF tool that reads 16-bit images (raw little-endian or TIFF) at the width and height typed
 * into the window and shows them with adjustable gray windowing. It lets the user mark one region
 * per image and plots the column averages of those regions. It fits a polynomial of the chosen
 * degree to them through a native library, either from the regions themselves or from points
 * picked on the plot, then divides each column of the shown image by that curve. State is shared
 * through fields: `image` is the pixels being shown, `areaList` holds the region for each image,
 * and `plotMaxValue` sets the plot scale. `UpdateMeasuredPlot` must run before fitting, because
 * `DrawFittingCurve` and `CalibrateFromPoint` scale by `plotMaxValue`.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Runtime.InteropServices;

namespace TORVARIA
{
    /// <summary>
    /// Integer region edges handed to the native gain-map call; fields are laid out in the order
    /// left, right, top, bottom, which is the order the native side receives.
    /// </summary>
    public struct TORVARIA_RECT
    {
        public int left, right;
        public int top, bottom;
    }

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Folder chosen in the file dialog; every list entry is a bare file name that
        /// `GetImagePath` joins onto it.
        /// </summary>
        string imageDirectory;
        string currentImageFileName;  
        /// <summary>
        /// Marked region per calibration file name, in image pixel coordinates;
        /// `calImageFileListBox` gets an entry only when a key is first added here, so each list
        /// item has a region.
        /// </summary>
        Dictionary<string, Rect> areaList = new Dictionary<string, Rect>();
        /// <summary>
        /// Single selection rectangle reused for every drag; its Margin holds the top-left corner
        /// and Width/Height hold the size.
        /// </summary>
        Rectangle tempRect = new Rectangle();
        /// <summary>
        /// Anchor point where the current drag started, in `mainImage` coordinates.
        /// </summary>
        private Point topLeft;
        /// <summary>
        /// Set by both left and right button down, so only one drag at a time updates `tempRect`.
        /// </summary>
        private bool dragging = false;        
        
        /// <summary>
        /// Raw 16-bit pixels of the shown image, row-major; `ApplyButton_Click` rewrites them in
        /// place.
        /// </summary>
        ushort[] image;
        /// <summary>
        /// 8-bit display copy of `image`, same length, refilled on each windowing change.
        /// </summary>
        byte[] byteImage;

        /// <summary>
        /// Column-average curves now on `plotCanvas`: one per calibration image, plus the overall
        /// average last.
        /// </summary>
        List<Polyline> measuredPlot = new List<Polyline>();
        /// <summary>
        /// Fitted curve; added to the canvas once, and later fits only replace its points.
        /// </summary>
        Polyline simulatedPlot = new Polyline();
        /// <summary>
        /// Largest raw value found in the marked regions; maps intensities to plot height and back.
        /// </summary>
        double plotMaxValue;
        /// <summary>
        /// Marker ellipse on the plot mapped to its center in canvas coordinates; these points feed
        /// `ExtractCurveFromPoints`.
        /// </summary>
        Dictionary<Ellipse, Point> pickingPointList = new Dictionary<Ellipse, Point>();

        /// <summary>
        /// Native fit over all regions: `images` holds `count` frames back to back, and `output`
        /// receives degree + 1 polynomial coefficients.
        /// </summary>
        [DllImport("torvariaCalibrationDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CalculateHorizontalGainMap(double[] output, ushort[] images,
            int width, int height, int count, TORVARIA_RECT[] rects, int degree, int stride);
        

        /// <summary>
        /// Native fit through `count` (x, value) pairs, writing degree + 1 coefficients into
        /// `output`.
        /// </summary>
        [DllImport("torvariaCalibrationDll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool ExtractCurveFromPoints(double[] output, [In] double[] values, [In] int[] x, int count, int degree);

        /// <summary>
        /// `tempRect` and `simulatedPlot` join their canvases here once and stay there, so later
        /// code only changes their visibility or points.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            tempRect.Stroke = Brushes.Yellow;
            tempRect.StrokeThickness = 1;
            canvas.Children.Add(tempRect);
            tempRect.Visibility = Visibility.Collapsed;
            plotCanvas.Children.Add(simulatedPlot);
        }

        /// <summary>
        /// Joins with a backslash, so the path is only meaningful once a folder has been chosen.
        /// </summary>
        string GetImagePath(string filename)
        {
            return imageDirectory + @"\" + filename;
        }

        /// <summary>
        /// Fills width*height pixels of `output` starting at `offset`, which lets `Calibrate_Click`
        /// stack several frames in one array. Any exception, such as a short file, bad size text or
        /// a decode error, becomes a false result.
        /// </summary>
        bool ReadImage(ushort[] output, int offset, string filename)
        {
            try
            {
                var width = int.Parse(imageWidthTextBox.Text);
                var height = int.Parse(imageHeightTextBox.Text);

                if (tiffCheckBox.IsChecked == true)
                {
                    // OnLoad decodes the whole frame at once; only the first frame is used.
                    var decoder = new TiffBitmapDecoder(new Uri(filename), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    var frame = decoder.Frames[0];

                    ushort[] framePixels = new ushort[width * height];
                    // Stride is 2*width bytes because each pixel is two bytes.
                    frame.CopyPixels(framePixels, 2 * width, 0);

                    for (int i = 0; i < width * height; i++)
                    {
                        output[i + offset] = framePixels[i];
                    }
                }
                else
                {
                    // `BinaryReader` reads little-endian `ushort` values with no header; bytes
                    // after width*height pixels are ignored.
                    using (var br = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        for (int i = 0; i < width * height; i++)
                        {
                            output[i + offset] = br.ReadUInt16();
                        }
                    }
                }
            }
            catch
            {                
                return false;
            }
            
            return true;
        }

        void ChangeImage(string filename)
        {
            var width = int.Parse(imageWidthTextBox.Text);
            var height = int.Parse(imageHeightTextBox.Text);

            // Each image is read into buffers of the size entered now. They replace the shown ones
            // only when the whole file was read; a file that can't be read throws.
            var newImage = new ushort[width * height];
            if (!ReadImage(newImage, 0, filename))
            {
                throw new IOException(string.Format("{0} can't be read as a {1} x {2} image.", filename, width, height));
            }

            image = newImage;
            // Display buffer is sized to match the new `image` so windowing writes one byte per
            // pixel.
            byteImage = new byte[width * height];
            UpdateWindowing();
        }

        /// <summary>
        /// Linear map of [min, max] onto 0–255 with clamping: with min 1000 and max 3000, pixel
        /// 2500 gives 0.75 and then 191, and anything below 1000 gives 0.
        /// </summary>
        void UpdateWindowing(int min, int max)
        {
            float dd = (max - min);
            for (int i = 0; i < image.Length; i++)
            {
                float fimg = (image[i] - min) / dd;
                fimg = Math.Clamp(fimg, 0, 1);

                byteImage[i] = (byte)(fimg * 255);
            }

            var width = int.Parse(imageWidthTextBox.Text);
            var height = int.Parse(imageHeightTextBox.Text);
            // One byte per pixel with the gray palette, so the stride equals width.
            var source = BitmapSource.Create(width, height, 96, 96, PixelFormats.Indexed8, BitmapPalettes.Gray256, byteImage, width);

            mainImage.Source = source;
        }

        /// <summary>
        /// Automatic window from the image's own range, skipping a 100-row border top and bottom
        /// and a 30-column border left and right.
        /// </summary>
        void UpdateWindowing()
        {
            var width = int.Parse(imageWidthTextBox.Text);
            var height = int.Parse(imageHeightTextBox.Text);

            // Seeding min and max with pixel (100, 100) keeps them inside the scanned area; this
            // needs the image to have more than 100 rows and columns.
            ushort pivot = image[100 * width + 100];
            int minv = pivot, maxv = pivot;

            for (int i = 100; i < height - 100; i++)
            {
                for (int j = 30; j < width - 30; j++)
                {
                    var idx = i * width + j;
                    var val = image[idx];

                    if (minv > val)
                    {
                        minv = val;
                    }
                    if (maxv < val)
                    {
                        maxv = val;
                    }
                }
            }
            
            UpdateWindowing(minv, maxv);
        }

        /// <summary>
        /// Recomputes all measured curves from disk: each calibration file is reread, and its
        /// region's pixels are averaged per column.
        /// </summary>
        void UpdateMeasuredPlot()
        {
            var width = int.Parse(imageWidthTextBox.Text);
            var height = int.Parse(imageHeightTextBox.Text);
            var averageArray = new float[width];            
            var averageCountArray = new int[width];
            // Largest raw value across all regions; stored in `plotMaxValue` as the top of the
            // plot.
            var maxPlotValue = 0;

            var multipleGainAreaPlot = new List<float[]>();
            

            foreach (var areaname in calImageFileListBox.Items)
            {
                var output = new ushort[width * height];
                var filename = GetImagePath(areaname.ToString());

                if (!ReadImage(output, 0, filename))
                {
                    MessageBox.Show("Invalid File Format : " + filename);
                    continue;
                }
                // Every list item has an entry here because items are only added together with
                // `areaList` in `ImageAdd_Click`.
                var area = areaList[areaname.ToString()];                        

                var countArray = new int[width];
                var localAverageArray = new float[width];
                
                for (var i = (int)area.Top; i < (int)area.Bottom; i++)
                {
                    for (var j = (int)area.Left; j < (int)area.Right; j++)
                    {
                        var idx = i * width + j;
                        int val = output[idx];

                        // The pooled sums weight each image by how many of its rows cover the
                        // column: 10 rows from one image and 20 from another give a sum divided by
                        // 30.
                        averageArray[j] += val;
                        averageCountArray[j]++;

                        localAverageArray[j] += val;
                        countArray[j]++;

                        if (maxPlotValue < val)
                        {
                            maxPlotValue = val;
                        }
                    }
                }

                // Columns outside the region keep 0, so its curve drops to the plot bottom there.
                for (var k = 0; k < width; k++)
                {
                    if (countArray[k] > 0)
                    {
                        localAverageArray[k] /= countArray[k];
                    }
                }

                multipleGainAreaPlot.Add(localAverageArray);
            }
            
            for (var i = 0; i < width; i++)
            {
                if (averageCountArray[i] > 0)
                {
                    averageArray[i] /= averageCountArray[i];
                }                
            }
            // The pooled average goes last, and the drawing loop styles the last entry
            // differently.
            multipleGainAreaPlot.Add(averageArray);

            plotMaxValue = maxPlotValue;
            var plotHeight = (float)plotCanvas.ActualHeight;

            // Old curves are removed before new ones are drawn so the canvas does not build up
            // stale lines.
            foreach (var p in measuredPlot)
            {
                plotCanvas.Children.Remove(p);
            }
            measuredPlot.Clear();

            

            for (var k=0; k<multipleGainAreaPlot.Count; k++)
            {
                var points = new PointCollection(width);
                for (var j = 0; j < width; j++)
                {
                    // Higher values sit nearer the top: with `plotHeight` 240, `maxPlotValue` 4000
                    // and an average of 3000, y = 0.25 * 240 = 60.
                    var p = new Point(j, (1 - multipleGainAreaPlot[k][j] / maxPlotValue) * plotHeight);
                    points.Add(p);
                }

                Polyline polyline = new Polyline();
                polyline.VerticalAlignment = VerticalAlignment.Bottom;
                var rand = new Random();

                // The pooled average gets a thick dashed yellow line; the per-image curves get
                // random colors with channels from 80 to 239 so they show against the canvas.
                if (k == multipleGainAreaPlot.Count-1)
                {
                    polyline.Stroke = Brushes.Yellow; 
                    polyline.StrokeThickness = 2;
                    polyline.StrokeDashArray = new DoubleCollection() { 2 };
                }
                else
                {
                    polyline.Stroke = new SolidColorBrush(Color.FromRgb((byte)rand.Next(80, 240), (byte)rand.Next(80, 240), (byte)rand.Next(80, 240)));
                    polyline.StrokeThickness = 1;
                }
                
                polyline.Points = points;
                measuredPlot.Add(polyline);
                plotCanvas.Children.Add(polyline);
            }            
        }


        /// <summary>
        /// Picking any file selects its whole folder; every file in it is listed, and previous
        /// regions are dropped.
        /// </summary>
        private void FolderSelectButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog opendlg = new Microsoft.Win32.OpenFileDialog();
            var result = opendlg.ShowDialog();

            if (result == true)
            {
                imageFileListBox.Items.Clear();
                calImageFileListBox.Items.Clear();
                areaList.Clear();

                // Any earlier calibration selection and regions are cleared above, since their
                // names belonged to the old folder.
                imageDirectory = System.IO.Path.GetDirectoryName(opendlg.FileName);
                var allFiles = Directory.GetFiles(imageDirectory);

                foreach (var file in allFiles)
                {
                    imageFileListBox.Items.Add(System.IO.Path.GetFileName(file));
                }
                folderPathTextBox.Text = imageDirectory;
            }
        }

        private void imageFileListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (imageFileListBox.SelectedItem == null)
            {
                return;
            }
            var filename = imageFileListBox.SelectedItem.ToString();
            var filePath = GetImagePath(filename);

            try
            {
                ChangeImage(filePath);
            }
            catch
            {
                MessageBox.Show("Invalid File Format");
                return;
            }
            // The name is kept only after a successful load, so `ImageAdd_Click` stores regions
            // under the image actually shown.
            currentImageFileName = filename;
            tempRect.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Left drag outlines a yellow calibration region; the rectangle stays visible after
        /// release so Add can store it.
        /// </summary>
        private void mainImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(mainImage);

            topLeft = p;
            tempRect.Width = 0;
            tempRect.Height = 0;
            dragging = true;
            tempRect.Stroke = Brushes.Yellow;
            tempRect.Visibility = Visibility.Visible;
            tempRect.Margin = new Thickness(topLeft.X, topLeft.Y, 0, 0);
        }

        /// <summary>
        /// While dragging, the rectangle is normalized so its Margin is always the top-left corner
        /// whichever way the mouse moves.
        /// </summary>
        private void mainImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                Point p = e.GetPosition(mainImage);

                Point tl = topLeft;
                if (p.X < topLeft.X)
                {
                    tl.X = p.X;
                }
                if (p.Y < topLeft.Y)
                {
                    tl.Y = p.Y;
                }

                tempRect.Margin = new Thickness(tl.X, tl.Y, 0, 0);
                tempRect.Width = Math.Abs(p.X - topLeft.X);
                tempRect.Height = Math.Abs(p.Y - topLeft.Y);
            }
        }

        private void mainImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dragging)
            {
                dragging = false;
            }
        }

        /// <summary>
        /// Right drag outlines a green region that sets the display window instead of a calibration
        /// region.
        /// </summary>
        private void mainImage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragging = true;
            topLeft = e.GetPosition(mainImage);
            tempRect.Width = 0;
            tempRect.Height = 0;
            tempRect.Stroke = Brushes.Green;
            tempRect.Visibility = Visibility.Visible;
            tempRect.Margin = new Thickness(topLeft.X, topLeft.Y, 0, 0);
        }

        /// <summary>
        /// On release, the min and max under the green rectangle become the new window, and the
        /// rectangle is hidden.
        /// </summary>
        private void mainImage_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dragging)
            {
                dragging = false;
                Rect rect = new Rect();
                rect.X = tempRect.Margin.Left;
                rect.Y = tempRect.Margin.Top;
                rect.Width = tempRect.Width;
                rect.Height = tempRect.Height;

                // Coordinates from `mainImage` are used directly as pixel indices, so only the
                // image width is needed to index the buffer.
                var width = int.Parse(imageWidthTextBox.Text);

                // Starting with min above max means an empty region leaves them crossed, which the
                // check below uses.
                var minvalue = 65535;
                var maxvalue = 0;

                for (var i = (int)(rect.Y); i < (int)(rect.Bottom); i++)
                {
                    for (var j = (int)(rect.X); j < (int)(rect.Right); j++)
                    {
                        var idx = i * width + j;
                        int val = image[idx];

                        if (minvalue > val)
                        {
                            minvalue = val;
                        }
                        if (maxvalue < val)
                        {
                            maxvalue = val;
                        }
                    }
                }
                // A plain click leaves the region empty and the window as it was.
                if (minvalue <= maxvalue)
                {
                    UpdateWindowing(minvalue, maxvalue);
                }
                tempRect.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the stored region of a calibration image and loads that image; the yellow
        /// rectangle is placed before loading, so it stays in place if the load fails.
        /// </summary>
        private void calImageFileListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (calImageFileListBox.SelectedItem == null)
            {
                return;
            }
            var selectedImage = calImageFileListBox.SelectedItem.ToString();
            var area = areaList[selectedImage];

            tempRect.Margin = new Thickness(area.Left, area.Top, 0, 0);
            tempRect.Width = area.Width;
            tempRect.Height = area.Height;
            tempRect.Visibility = Visibility.Visible;
            tempRect.Stroke = Brushes.Yellow;

            try
            {
                ChangeImage(GetImagePath(selectedImage));
            }
            catch
            {
                MessageBox.Show("Invalid File Format");
                return;
            }
            
            currentImageFileName = selectedImage;
        }

        /// <summary>
        /// Stores the visible, non-empty rectangle as the region of the current image, replacing
        /// any earlier one, and then refreshes the plot.
        /// </summary>
        private void ImageAdd_Click(object sender, RoutedEventArgs e)
        {
            if (tempRect.Visibility == Visibility.Visible && tempRect.Width > 0 && tempRect.Height > 0)
            {
                // The name goes into the list only the first time, so repeated adds do not
                // duplicate entries.
                if (!areaList.ContainsKey(currentImageFileName))
                {
                    calImageFileListBox.Items.Add(currentImageFileName);
                }

                Rect rect = new Rect();
                rect.X = tempRect.Margin.Left;
                rect.Y = tempRect.Margin.Top;
                rect.Width = tempRect.Width;
                rect.Height = tempRect.Height;

                areaList[currentImageFileName] = rect;

                UpdateMeasuredPlot();
            }
        }

        /// <summary>
        /// Shows the coefficients, draws the fitted curve over the measured ones, and writes every
        /// coefficient to gains.txt in the working directory.
        /// </summary>
        void DrawFittingCurve(double[] gains)
        {
            var imgWidth = int.Parse(imageWidthTextBox.Text);
            var degree = int.Parse(degreeTextBox.Text);

            // Five coefficient boxes read `gains[0]` through `gains[4]`, so the array must hold at
            // least five entries.
            coef0TextBox.Text = gains[0].ToString("E18");
            coef1TextBox.Text = gains[1].ToString("E18");
            coef2TextBox.Text = gains[2].ToString("E18");
            coef3TextBox.Text = gains[3].ToString("E18");
            coef4TextBox.Text = gains[4].ToString("E18");

            var points = new PointCollection(imgWidth);
            for (var j = 0; j < imgWidth; j++)
            {
                // Evaluates the polynomial term by term: for degree 2 with coefficients a, b, c at
                // j = 3, y = a + 3b + 9c.
                double y = gains[0];
                double x = j;
                for (var k = 1; k <= degree; k++)
                {
                    y += x * gains[k];
                    x *= j;
                }

                // Negative fit values are drawn at the plot bottom.
                if (y < 0) y = 0;

                // Uses the same mapping as the measured curves but with a fixed 240-unit height.
                var p = new Point(j, (1 - y / plotMaxValue) * 240);
                points.Add(p);
            }

            simulatedPlot.VerticalAlignment = VerticalAlignment.Bottom;
            simulatedPlot.Stroke = Brushes.White;
            simulatedPlot.StrokeThickness = 2;
            simulatedPlot.StrokeDashArray = new DoubleCollection() { 3 };
            simulatedPlot.Points = points;

            using (StreamWriter w = new StreamWriter("gains.txt"))
            {
                foreach (var val in gains)
                {
                    w.WriteLine(val.ToString("E18"));
                }
            }
        }

        /// <summary>
        /// Packs every calibration image and its region into flat arrays for one native fit, and
        /// stops at the first file that fails to read.
        /// </summary>
        private void Calibrate_Click(object sender, RoutedEventArgs e)
        {
            var degree = int.Parse(degreeTextBox.Text);
            var numimages = calImageFileListBox.Items.Count;
            var imgWidth = int.Parse(imageWidthTextBox.Text);
            var imgHeight = int.Parse(imageHeightTextBox.Text);
            // One buffer holds all frames back to back, each width*height long.
            var images = new ushort[imgWidth * imgHeight * numimages];
            var rects = new TORVARIA_RECT[numimages];
            
            int offset = 0;
            int index = 0;
            foreach (var areaname in calImageFileListBox.Items)
            {                
                var filename = areaname.ToString();
                var filePath = GetImagePath(filename);
                if (!ReadImage(images, offset, filePath))
                {
                    MessageBox.Show("Invalid File Format : " + filePath);
                    return;
                }

                var rect = areaList[filename];

                // Region edges are truncated to whole pixels.
                rects[index].left = (int)rect.Left;
                rects[index].right = (int)rect.Right;
                rects[index].top = (int)rect.Top;
                rects[index].bottom = (int)rect.Bottom;

                offset += imgWidth * imgHeight;
                index++;
            }

            // A degree-n polynomial has n + 1 coefficients.
            double[] gains = new double[degree+1];

            CalculateHorizontalGainMap(gains, images, imgWidth, imgHeight, numimages, rects, degree, 31);

            DrawFittingCurve(gains);
        }

        /// <summary>
        /// Fits a curve through the points picked on the plot, converting each from canvas position
        /// back to intensity.
        /// </summary>
        private void CalibrateFromPoint()
        {
            var plotheight = plotCanvas.ActualHeight;
            var degree = int.Parse(degreeTextBox.Text);
            var gains = new double[degree + 1];

            double[] yValues = new double[pickingPointList.Count];
            int[] xValues = new int[pickingPointList.Count];

            int i = 0;
            foreach (var item in pickingPointList)
            {
                xValues[i] = (int)item.Value.X;
                var y = item.Value.Y;
                // This inverts the plot mapping: with height 240, y = 60 and `plotMaxValue` 4000,
                // the value is 0.75 * 4000 = 3000.
                yValues[i] = ((plotheight - y) / plotheight) * plotMaxValue;

                i++;
            }

            ExtractCurveFromPoints(gains, yValues, xValues, pickingPointList.Count, degree);
            DrawFittingCurve(gains);
        }

        private void CalibrateFromPoint_Click(object sender, RoutedEventArgs e)
        {
            CalibrateFromPoint();
        }

        /// <summary>
        /// Space removes the selected calibration image and its region, redraws the curves and
        /// clears the shown image.
        /// </summary>
        private void calImageFileListBox_KeyDown(object sender, KeyEventArgs e)
        {            
            var idx = calImageFileListBox.SelectedIndex;
            if (idx >= 0)
            {
                if (e.Key == Key.Space)
                {
                    var selectedImage = calImageFileListBox.SelectedItem.ToString();
                    calImageFileListBox.Items.RemoveAt(idx);
                    areaList.Remove(selectedImage);
                    UpdateMeasuredPlot();
                    mainImage.Source = null;
                    tempRect.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Double-clicking the plot adds a 10-pixel green marker centered on the click; it can be
        /// dragged, and releasing a drag refits.
        /// </summary>
        private void plotCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var p = e.GetPosition(plotCanvas);
                var ellipse = new Ellipse();
                ellipse.Margin = new Thickness(p.X - 5, p.Y - 5, 0, 0);
                ellipse.Width = 10;
                ellipse.Height = 10;
                ellipse.Fill = Brushes.Green;

                plotCanvas.Children.Add(ellipse);

                // `Tag` set to true marks a drag in progress for this marker.
                ellipse.MouseDown += (o, ex) =>
                {
                    ellipse.Tag = true;
                };

                ellipse.MouseMove += (o, ex) =>
                {
                    if (ellipse.Tag != null && (bool)ellipse.Tag)
                    {
                        var p = ex.GetPosition(plotCanvas);
                        ellipse.Margin = new Thickness(p.X - 5, p.Y - 5, 0, 0);
                        // Each move stores the new center, so the fit on release uses the dragged
                        // position.
                        pickingPointList[ellipse] = p;
                    }
                };

                ellipse.MouseUp += (o, ex) =>
                {
                    if (ellipse.Tag != null && (bool)ellipse.Tag)
                    {
                        CalibrateFromPoint();
                        ellipse.Tag = null;
                    }
                };

                // The point is recorded at creation, so the marker counts toward the next fit even
                // if it is never dragged.
                pickingPointList[ellipse] = p;
            }          
        }

        /// <summary>
        /// Removes every marker from the plot and forgets their points; the measured and fitted
        /// curves stay.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            var toBeRemove = new List<Ellipse>();
            foreach (var child in plotCanvas.Children)
            {
                if (child is Ellipse)
                {
                    toBeRemove.Add(child as Ellipse);                    
                }
            }

            // Removal happens in a second pass so the children collection is not changed while it
            // is being enumerated.
            foreach (var r in toBeRemove)
            {
                plotCanvas.Children.Remove(r);
            }
            
            pickingPointList.Clear();
        }

        /// <summary>
        /// Flattens the shown image column by column using the polynomial in the coefficient boxes,
        /// then redisplays it with an automatic window.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            var imgWidth = int.Parse(imageWidthTextBox.Text);
            var imgHeight = int.Parse(imageHeightTextBox.Text);
            var degree = int.Parse(degreeTextBox.Text);

            var gains = new double[degree + 1];
            // Five boxes are parsed into indices 0 to 4, so degree must be at least 4 for the
            // array to hold them.
            gains[0] = double.Parse(coef0TextBox.Text);
            gains[1] = double.Parse(coef1TextBox.Text);
            gains[2] = double.Parse(coef2TextBox.Text);
            gains[3] = double.Parse(coef3TextBox.Text);
            gains[4] = double.Parse(coef4TextBox.Text);

            var maxGain = 0.0;
            var col_gain = new double[imgWidth];
            // `x` becomes i^k before each term, so column i evaluates gains[0] + gains[1]*i + ...
            // + gains[degree]*i^degree.
            for (int i = 0; i < imgWidth; i++)
            {
                double y = gains[0];
                double x = 1;
                for (var k = 1; k <= degree; k++)
                {
                    x *= i;
                    y += x * gains[k];
                }

                col_gain[i] = y;

                if (y > maxGain)
                {
                    maxGain = y;
                }
            }

            for (int i = 0; i < imgWidth; i++)
            {
                // Each column is scaled up to the curve's peak: with a peak of 2000 and a column
                // value of 1600, the factor is 1.25.
                col_gain[i] = maxGain / col_gain[i];
            }
            
            for (var i = 0; i < imgHeight; i++)
            {
                for (var j = 0; j < imgWidth; j++)
                {
                    int idx = i * imgWidth + j;
                    // With that factor, a pixel of 1000 becomes 1250.
                    double val = image[idx] * col_gain[j];

                    val = Math.Clamp(val, 0, 65535);

                    // The result is clamped to the 16-bit range and truncated; because `image` is
                    // overwritten, applying again compounds the correction.
                    image[idx] = (ushort)val;
                }
            }
            UpdateWindowing();
        }
    }
}
