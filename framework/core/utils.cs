using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;

namespace framework_library
{
    /// <summary>
    /// Shared helpers of the surfaces: session checks, date, decimal, age, VAT and ID number
    /// formatting, folders, images, DataTable-to-entity conversion and the HTML-to-PDF report file.
    /// </summary>
    public static class utils
    {
        /// <summary>
        /// The system modules (pal_module recIds) the surfaces look up by number. wizard is the
        /// module whose control is the template a surface's control file is built from.
        /// </summary>
        public enum systemModules
        {
            wizard = 10
        }

        /// <summary>
        /// The date formats a posted date may come in: day/month/year as the date boxes show it,
        /// year/month/day as the code builds it for a year-only date ("2020" + "/01/01"), the
        /// month format "MMMM yyyy" and a bare year.
        /// </summary>
        private static readonly string[] dateFormats =
        {
            "dd/MM/yyyy", "d/M/yyyy", "dd/MM/yyyy HH:mm", "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy hh:mm:ss tt",
            "yyyy/MM/dd", "yyyy/M/d", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss",
            "MMMM yyyy", "MMM yyyy", "yyyy"
        };

        #region Session

        /// <summary>
        /// True when the current session holds a non-null value under the key.
        /// </summary>
        public static bool verifySession(string key)
        {
            HttpContext context = HttpContext.Current;
            return context != null && context.Session != null && context.Session[key] != null;
        }

        /// <summary>
        /// Removes the key from the current session.
        /// </summary>
        public static void disposeSession(string key)
        {
            HttpContext context = HttpContext.Current;
            if (context != null && context.Session != null) context.Session.Remove(key);
        }

        #endregion

        #region Dates and numbers

        /// <summary>
        /// Parses a date as the forms post it (dd/MM/yyyy, yyyy/MM/dd, "MMMM yyyy" or yyyy).
        /// Text that is no date gives DateTime.MinValue.
        /// </summary>
        public static DateTime formatStringToDate(string value)
        {
            DateTime result;
            if (string.IsNullOrWhiteSpace(value)) return DateTime.MinValue;
            value = value.Trim();
            if (DateTime.TryParseExact(value, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result)) return result;
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result)) return result;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Writes a date as the surfaces show it: dd/MM/yyyy.
        /// </summary>
        public static string formatDateToString(DateTime value)
        {
            return value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes a date and time for note titles and logs: dd/MM/yyyy HH:mm.
        /// </summary>
        public static string fixDate(DateTime value)
        {
            return value.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats a number held as text with two decimals, with group separators unless
        /// useGroupSeparator is false (the form that decimal.TryParse reads back as it was). Text
        /// that is no number is returned as it is.
        /// </summary>
        public static string returnFormattedDecimal(string value, bool useGroupSeparator = true)
        {
            decimal number;
            if (value == null) return string.Empty;
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out number)
                && !decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return value;
            return number.ToString(useGroupSeparator ? "N2" : "F2", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The age between a date of birth and a date, in whole years (a birthday not yet reached
        /// in the year does not count).
        /// </summary>
        public static oAge FormatAge(DateTime dateOfBirth, DateTime date)
        {
            oAge age = new oAge();
            int years = date.Year - dateOfBirth.Year;
            if (date.Month < dateOfBirth.Month || (date.Month == dateOfBirth.Month && date.Day < dateOfBirth.Day)) years--;
            age.years = years < 0 ? 0 : years;
            return age;
        }

        /// <summary>
        /// Age in whole years today, from a date of birth, or, when none is given, from the birth
        /// date in a South African ID number (YYMMDD...).
        /// </summary>
        public static int CalculateAge(DateTime? dateOfBirth = null, string idNumber = null)
        {
            DateTime birth = dateOfBirth.HasValue ? dateOfBirth.Value : FormatBirthdayFromID(idNumber);
            if (birth == DateTime.MinValue) return 0;
            return FormatAge(birth, DateTime.Today).years;
        }

        /// <summary>
        /// The birth date held in the first six digits (YYMMDD) of a South African ID number. A
        /// two-digit year above the current one is read as 19YY, else 20YY. An ID that does not
        /// start with a valid date gives DateTime.MinValue.
        /// </summary>
        public static DateTime FormatBirthdayFromID(string idNumber)
        {
            if (idNumber == null) return DateTime.MinValue;
            idNumber = idNumber.Trim();
            int yy, mm, dd;
            if (idNumber.Length < 6
                || !int.TryParse(idNumber.Substring(0, 2), out yy)
                || !int.TryParse(idNumber.Substring(2, 2), out mm)
                || !int.TryParse(idNumber.Substring(4, 2), out dd))
                return DateTime.MinValue;
            int century = yy > DateTime.Today.Year % 100 ? 1900 : 2000;
            if (mm < 1 || mm > 12 || dd < 1 || dd > DateTime.DaysInMonth(century + yy, mm)) return DateTime.MinValue;
            return new DateTime(century + yy, mm, dd);
        }

        /// <summary>
        /// The gender held in digits 7 to 10 of a South African ID number: 0000-4999 "Female",
        /// 5000-9999 "Male"; an ID too short or not numeric there gives an empty string.
        /// </summary>
        public static string formatGenderFromID(string idNumber)
        {
            int sequence;
            if (idNumber == null) return string.Empty;
            idNumber = idNumber.Trim();
            if (idNumber.Length < 10 || !int.TryParse(idNumber.Substring(6, 4), out sequence)) return string.Empty;
            return sequence >= 5000 ? "Male" : "Female";
        }

        /// <summary>
        /// The VAT on an amount at vatRate percent (15 for 15%). With amountIncludesVat the amount
        /// already holds the VAT and the VAT part of it is returned.
        /// </summary>
        public static decimal CalculateVAT(decimal vatRate, decimal amount, bool amountIncludesVat = false)
        {
            if (amountIncludesVat) return Math.Round(amount * vatRate / (100 + vatRate), 2);
            return Math.Round(amount * vatRate / 100, 2);
        }

        #endregion

        #region Random values

        private static readonly Random random = new Random();

        /// <summary>
        /// A random string of letters of the given length, in lower case when lowerCase is true.
        /// </summary>
        public static string RandomString(int size, bool lowerCase)
        {
            char[] chars = new char[size];
            lock (random)
            {
                for (int i = 0; i < size; i++) chars[i] = (char)('A' + random.Next(0, 26));
            }
            string result = new string(chars);
            return lowerCase ? result.ToLower() : result;
        }

        /// <summary>
        /// A random whole number from min up to, not including, max.
        /// </summary>
        public static int RandomNumber(int min, int max)
        {
            lock (random)
            {
                return random.Next(min, max);
            }
        }

        #endregion

        #region Files and tables

        /// <summary>
        /// Creates the folder (a physical path) when it does not exist yet.
        /// </summary>
        public static void validateFolder(string folderPath)
        {
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
        }

        /// <summary>
        /// True when the table exists and has at least one row.
        /// </summary>
        public static bool TableIsValid(DataTable table)
        {
            return table != null && table.Rows.Count > 0;
        }

        /// <summary>
        /// Turns each row of the table into an object of the type, setting each writable property
        /// from the column of the same name (case does not matter: PostgreSQL returns names in
        /// lower case). DBNull leaves the property as it is.
        /// </summary>
        public static ArrayList ConvertDataTableToList(DataTable table, Type type)
        {
            ArrayList list = new ArrayList();
            if (table == null) return list;
            ColumnBinding[] bindings = BindColumns(table, type);
            foreach (DataRow row in table.Rows) list.Add(ConvertRow(row, type, bindings));
            return list;
        }

        /// <summary>
        /// As ConvertDataTableToList, converting the rows in parallel; the list keeps the table's
        /// row order.
        /// </summary>
        public static ArrayList ConvertDataTableToListParallel(DataTable table, Type type)
        {
            if (table == null) return new ArrayList();
            ColumnBinding[] bindings = BindColumns(table, type);
            DataRow[] rows = new DataRow[table.Rows.Count];
            table.Rows.CopyTo(rows, 0);
            object[] items = new object[rows.Length];
            Parallel.For(0, rows.Length, i => items[i] = ConvertRow(rows[i], type, bindings));
            return new ArrayList(items);
        }

        private class ColumnBinding
        {
            public DataColumn column;
            public PropertyInfo property;
        }

        private static ColumnBinding[] BindColumns(DataTable table, Type type)
        {
            ArrayList bindings = new ArrayList();
            foreach (DataColumn column in table.Columns)
            {
                PropertyInfo property = type.GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite) bindings.Add(new ColumnBinding { column = column, property = property });
            }
            return (ColumnBinding[])bindings.ToArray(typeof(ColumnBinding));
        }

        private static object ConvertRow(DataRow row, Type type, ColumnBinding[] bindings)
        {
            object item = Activator.CreateInstance(type);
            foreach (ColumnBinding binding in bindings)
            {
                object value = row[binding.column];
                if (value == null || value == DBNull.Value) continue;
                binding.property.SetValue(item, ConvertValue(value, binding.property.PropertyType), null);
            }
            return item;
        }

        /// <summary>
        /// Converts a database value to a property's type (enums, 0/1 flags to bool, nullable types).
        /// </summary>
        private static object ConvertValue(object value, Type target)
        {
            Type type = Nullable.GetUnderlyingType(target) ?? target;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            if (type == typeof(bool))
            {
                string text = value.ToString().Trim();
                bool flag;
                if (bool.TryParse(text, out flag)) return flag;
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
            }
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(Guid)) return new Guid(value.ToString());
            if (type == typeof(TimeSpan) && value is DateTime) return ((DateTime)value).TimeOfDay;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Images

        /// <summary>
        /// Writes the image resized to the given width (the height follows the proportions when
        /// keepAspectRatio is true, else it is made square) into destinationFolder under fileName.
        /// An image no wider than width is written at its own size. With deleteSource the source
        /// file is removed afterwards.
        /// </summary>
        public static void ResizeImage(string sourceFile, string destinationFolder, string fileName, int width, bool keepAspectRatio, bool deleteSource = false)
        {
            using (Image source = LoadImage(sourceFile))
            {
                int newWidth = Math.Min(width, source.Width);
                int newHeight = keepAspectRatio ? Math.Max(1, (int)Math.Round(source.Height * (double)newWidth / source.Width)) : newWidth;
                using (Bitmap result = Draw(source, newWidth, newHeight, new Rectangle(0, 0, source.Width, source.Height)))
                    Save(result, source.RawFormat, Path.Combine(destinationFolder, fileName));
            }
            if (deleteSource) File.Delete(sourceFile);
        }

        /// <summary>
        /// Writes the image at exactly width x height: scaled to cover that size and cut to it
        /// from the centre. With deleteSource the source file is removed afterwards.
        /// </summary>
        public static void ResizeCropImagePrecise(string sourceFile, string destinationFolder, string fileName, int width, int height, bool deleteSource)
        {
            using (Image source = LoadImage(sourceFile))
            {
                double scale = Math.Max(width / (double)source.Width, height / (double)source.Height);
                int cropWidth = Math.Min(source.Width, (int)Math.Round(width / scale));
                int cropHeight = Math.Min(source.Height, (int)Math.Round(height / scale));
                Rectangle crop = new Rectangle((source.Width - cropWidth) / 2, (source.Height - cropHeight) / 2, cropWidth, cropHeight);
                using (Bitmap result = Draw(source, width, height, crop))
                    Save(result, source.RawFormat, Path.Combine(destinationFolder, fileName));
            }
            if (deleteSource) File.Delete(sourceFile);
        }

        /// <summary>
        /// Writes the image no wider than maxWidth (narrower images keep their size); the height
        /// follows the proportions when keepAspectRatio is true. With deleteSource the source file
        /// is removed afterwards.
        /// </summary>
        public static void ResizeImageMaxWidth(string sourceFile, string destinationFolder, string fileName, bool keepAspectRatio, bool deleteSource, int maxWidth)
        {
            using (Image source = LoadImage(sourceFile))
            {
                int newWidth = Math.Min(maxWidth, source.Width);
                int newHeight = keepAspectRatio ? Math.Max(1, (int)Math.Round(source.Height * (double)newWidth / source.Width)) : source.Height;
                using (Bitmap result = Draw(source, newWidth, newHeight, new Rectangle(0, 0, source.Width, source.Height)))
                    Save(result, source.RawFormat, Path.Combine(destinationFolder, fileName));
            }
            if (deleteSource) File.Delete(sourceFile);
        }

        /// <summary>
        /// Reads the image into memory, so the file is not held open (and can be replaced or
        /// deleted).
        /// </summary>
        private static Image LoadImage(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            return Image.FromStream(new MemoryStream(bytes));
        }

        private static Bitmap Draw(Image source, int width, int height, Rectangle sourceArea)
        {
            Bitmap result = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.DrawImage(source, new Rectangle(0, 0, width, height), sourceArea, GraphicsUnit.Pixel);
            }
            return result;
        }

        private static void Save(Bitmap image, ImageFormat format, string file)
        {
            if (format.Guid == ImageFormat.MemoryBmp.Guid) format = ImageFormat.Png;
            image.Save(file, format);
        }

        #endregion

        #region PDF

        /// <summary>
        /// Writes the HTML as a PDF file (see HtmlPdfWriter: the text of the HTML, A4, Helvetica).
        /// headerText and footerText are printed on each page, landscape turns the pages, title
        /// goes into the document information. Returns whether the file was written; an existing
        /// file is kept (and false returned) unless overwrite is true.
        /// </summary>
        public static bool ConvertHTMLToPDFFile(string html, string filePath, bool overwrite = true, string headerText = "", string footerText = "", bool landscape = false, string title = "")
        {
            if (File.Exists(filePath) && !overwrite) return false;
            string folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder)) validateFolder(folder);
            File.WriteAllBytes(filePath, HtmlPdfWriter.Write(html, headerText, footerText, landscape, title));
            return true;
        }

        #endregion
    }
}
