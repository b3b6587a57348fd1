/*
 * Static helpers for Windows Forms code: drop-down cell and combo box handling, Black-Scholes
 * style option prices with Greeks and implied volatility, registry and INI persistence, import and
 * export of name/value sets, and parsing of times, dates and option symbols. The public pricing
 * entry points (BS_Price, BS_Delta and the rest) switch on a PriceModel_ constant to a plain,
 * dividend-yield or futures variant, and each variant builds its d1 term and calls NormSCDF or
 * NormPDF. The implied-volatility solvers run Newton steps over those price and vega functions.
 * Registry objects pass through SerializeImpl/DeSerializeImpl and, when asked, through
 * Encrypt/DecryptToBytes, which share one static MD5 and one static AES provider. ExchangeMaps is
 * static state that QueryExchangeInfo fills from a file and GetExchangeID reads, so lookups give
 * empty text until the file has been loaded.
 */
namespace Fenvivia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Holds no instance state; its only mutable static fields are the two crypto providers and
    /// ExchangeMaps.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Key text used by the registry object and encrypted-string helpers whenever no key is
        /// passed; Encrypt hashes it with MD5 first, so its length never has to match the AES key
        /// size.
        /// </summary>
        private const string DefaultEncKey_ = "<ENCRYPTION_KEY>";
        /// <summary>
        /// Lowest volatility the implied-volatility solvers use: a market price below the option
        /// price at this volatility returns 0, and Newton iterations stop once a step is no larger
        /// than this.
        /// </summary>
        public const double IV_Minimum = 0.0001;
        /// <summary>
        /// Sentinels returned by NormSINV in place of a quantile: the two infinities for p at or
        /// beyond 0.9999999 or 1e-07, and Overflow when Newton's method has not settled within 100
        /// steps.
        /// </summary>
        public const double NROMINV_Positive_Infinite = 1e+11;
        public const double NROMINV_Negative_Infinite = -1e+11;
        public const double NROMINV_Overflow = -2e+11;
        /// <summary>
        /// Model selectors for the BS_ dispatch methods: 0 plain Black-Scholes, 1 with a continuous
        /// yield q, 2 with a futures price as the underlying; any other value makes those methods
        /// return 0.0.
        /// </summary>
        public const int PriceModel_BS = 0;
        public const int PriceModel_BSQ = 1;
        public const int PriceModel_BSFut = 2;

        /// <summary>
        /// Shared by every Encrypt and DecryptToBytes call: the MD5 digest of the key text supplies
        /// the 16 bytes used as both the AES key and the IV.
        /// </summary>
        private static MD5CryptoServiceProvider MD5Provider = new MD5CryptoServiceProvider();
        private static RijndaelManaged AESProvider = new RijndaelManaged();
        /// <summary>
        /// Symbol to exchange ID, keyed by the second field of each line QueryExchangeInfo reads; a
        /// later line for the same symbol replaces the earlier one.
        /// </summary>
        private static SortedDictionary<string, string> ExchangeMaps = new SortedDictionary<string, string>();

        /// <summary>
        /// Fields in the order of the Win32 RECT so GetWindowRect can fill it; TaskbarRect and
        /// ShowPopupForm read it as screen pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Window lookup by class name; TaskbarRect uses it to find the taskbar window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        public static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// INI file access behind GetIniKeyValue and SetIniKeyValue.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        public static extern long WritePrivateProfileString(string strSection, string strkey, string strValue, string strFilePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
        public static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

        /// <summary>
        /// Accepts either an AccRec already stored in the cell or any other value, whose text
        /// (empty for null) is handed to AccRec.FetchAccRec.
        /// </summary>
        private static AccRec CellValue2AccRec(object cellValue)
        {
            AccRec rec = cellValue as AccRec;
            if (rec == null)
            {
                rec = AccRec.FetchAccRec(Object2String(cellValue));
            }
            return rec;
        }

        /// <summary>
        /// The account in an account drop-down cell, picked as the item or (under Mono) as its
        /// text; null for an empty cell (under Mono an untouched cell holds empty text).
        /// </summary>
        public static AccRec CellValue2AccRec(DataGridViewCell cell)
        {
            // Object2String maps both null and empty text to string.Empty, so both count as an
            // empty cell.
            return Object2String(cell.Value) == string.Empty ? null : CellValue2AccRec(cell.Value);
        }

        /// <summary>
        /// Under Mono a drop-down cell keeps the picked item as its display text; the text is
        /// mapped back to the cell's or column's item of that text.
        /// </summary>
        public static T CellValue2Item<T>(DataGridViewCell cell) where T : class
        {
            // A value that is neither a T nor matched by text yields null, and so does a matched
            // item that is not a T.
            return (cell.Value as T) ?? (dgvComboBoxColumn_ItemsFind(cell.OwningColumn as DataGridViewComboBoxColumn, cell as DataGridViewComboBoxCell, cell.Value) as T);
        }

        /// <summary>
        /// DataError handler for an account column: the cell's value is turned into an AccRec, and
        /// the cell is then given the column item with the same AccKey, so it holds an instance the
        /// item list contains; matching by key rather than by reference lets an AccRec built from
        /// text find its equal. When nothing matches, the new AccRec is added to the column before
        /// it is put in the cell.
        /// </summary>
        public static void AccCell_DataError(DataGridViewComboBoxColumn colAccRec, DataGridViewCell cell)
        {
            AccRec item = CellValue2AccRec(cell.Value);
            foreach (AccRec existing in colAccRec.Items)
            {
                if (existing.AccKey.CompareTo(item.AccKey) == 0)
                {
                    cell.Value = existing;
                    return;
                }
            }
            colAccRec.Items.Add(item);
            cell.Value = item;
        }

        /// <summary>
        /// Validates an account cell. A null cellValue falls back to the cell's stored value; the
        /// AccRec built from it goes by ref to accRecs.GetAccRec, and on true the instance left in
        /// that variable is returned with the error cleared, otherwise the cell gets an
        /// account-not-found error and null is returned.
        /// </summary>
        public static AccRec AccCell_Validating(AccRecs accRecs, DataGridViewCell cell, object cellValue)
        {
            if (cellValue == null)
            {
                cellValue = cell.Value;
            }
            AccRec target = CellValue2AccRec(cellValue);
            if (accRecs.GetAccRec(ref target))
            {
                cell.ErrorText = null;
                return target;
            }
            cell.ErrorText = "找不到帳號!";
            return null;
        }

        /// <summary>
        /// Prompts for a new combo box entry until the user gives non-blank text free of the listed
        /// characters and not already in the list, or cancels. Returns the trimmed text (added and
        /// selected when autoAdd is set), or null when the input dialog is cancelled or the user
        /// switches to, or cancels on, an existing entry.
        /// </summary>
        public static string AddComboBoxItem(ComboBox target, string caption, string prompt, bool autoAdd)
        {
            string input = string.Empty;
            int index;
            while (true)
            {
                // A false result from the input dialog ends the whole method with null.
                if (!CyriNix.InputBox.Execute(prompt, caption, ref input))
                {
                    return null;
                }
                input = input.Trim();
                if (string.IsNullOrEmpty(input))
                {
                    MessageBox.Show(prompt + "不可為空白", caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else if (input.IndexOfAny(new char[] { '-', '%', '#', '$', ',', '[', ']', ';', '/' }) >= 0)
                {
                    MessageBox.Show(prompt + "不可包含「- % # $ , [ ] ; /」這些字元!", caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    index = -1;
                    bool retry = false;
                    foreach (object item in target.Items)
                    {
                        index++;
                        // Duplicates are found by item text with culture-sensitive CompareTo,
                        // which is case-sensitive, so "abc" and "ABC" count as different entries.
                        if (item.ToString().CompareTo(input) == 0)
                        {
                            // Yes selects the existing item and then, like Cancel, falls through
                            // to return null; only No sets retry and breaks out of the foreach to
                            // prompt again.
                            switch (MessageBox.Show(string.Format("{0} {1}\n\n已存在!!\n\n[Yes] = 切換到此\n[No] = 重新輸入\n[Calcel] = 取消新增", 
                            prompt, input), caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                            {
                                case DialogResult.Yes:
                                    target.SelectedIndex = index;
                                    break;

                                case DialogResult.No:
                                    retry = true;
                                    break;
                            }
                            if (retry)
                            {
                                break;
                            }
                            return null;
                        }
                    }
                    // Reached with retry false only when no duplicate was found, since every
                    // duplicate path either returns or sets retry.
                    if (!retry)
                    {
                        break;
                    }
                }
            }
            // Without autoAdd the caller receives the text and must add it to the list itself.
            if (autoAdd)
            {
                index = target.Items.Add(input);
                target.SelectedIndex = index;
            }
            return input;
        }

        /// <summary>
        /// Asks for confirmation (No is the default button) before removing the selected item, then
        /// selects a neighbour: the item that moves into the removed slot, or the new last item
        /// when the last was removed. Returns the removed item, or null when nothing was selected
        /// or the user declined.
        /// </summary>
        public static object DelComboBoxItem(ComboBox target, string caption, string prompt)
        {
            object selectedItem = target.SelectedItem;
            if (selectedItem == null)
            {
                return null;
            }
            if (MessageBox.Show(string.Format("您確定要刪除嗎?\n\n{0}\n{1}", prompt, target.Text), 
            caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
            MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return null;
            }
            // index ends as the selection to apply after removal. With 5 items and item 4
            // selected, index = 3 and stays 3; with item 1 selected, 3 > 1 so index = 1, which
            // after RemoveAt is the item that followed. With a single item the selection is
            // cleared first and nothing is selected afterwards.
            int selectedIndex = target.SelectedIndex;
            int index = target.Items.Count;
            if (index <= 1)
            {
                target.SelectedIndex = index = -1;
            }
            else if ((index = index - 2) > selectedIndex)
            {
                index = selectedIndex;
            }
            target.Items.RemoveAt(selectedIndex);
            if (index >= 0)
            {
                target.SelectedIndex = index;
            }
            return selectedItem;
        }

        /// <summary>
        /// Splits a price into three display fields. A blank or zero pri clears all three. When den
        /// &gt; 1 or jump is not 1, p1 is the integer part of origpri, p2 its fraction in 1/den
        /// units snapped to a multiple of jump, and p3 the denominator; otherwise p1 is pri as
        /// given, p2 is empty and p3 is "1".
        /// </summary>
        public static void AssignPrice123(string pri, double origpri, out string p1, out string p2, out string p3, int den, double jump)
        {
            double price;
            // TryParse leaves price at 0 on failure, so unparsable text is handled like zero.
            double.TryParse(pri, out price);
            if (string.IsNullOrEmpty(pri) || (price == 0.0))
            {
                p1 = p2 = p3 = null;
                return;
            }
            if ((den > 1) || (jump != 1.0))
            {
                p1 = ((int)origpri).ToString();
                // Example: origpri 101.5, den 32, jump 1 gives p1 "101" and fraction 16, already a
                // multiple of jump, so p2 "16" and p3 "32". With jump 0.5 and a fraction of 16.3,
                // 16.3 / 0.5 = 32.6 rounds to 33, so p2 becomes "16.5".
                double fraction = (origpri - Math.Truncate(origpri)) * den;
                if (fraction % jump == 0.0)
                {
                    p2 = fraction.ToString();
                }
                else
                {
                    p2 = (Math.Round(fraction / jump, 0) * jump).ToString();
                }
                p3 = den.ToString();
                return;
            }
            p1 = pri;
            p2 = string.Empty;
            p3 = "1";
        }

        /// <summary>
        /// Returns the index of value in a list sorted ascending by CompareTo, or, when absent, the
        /// bitwise complement of the index where it would be inserted; a null list gives -1, which
        /// also reads as insertion point 0.
        /// </summary>
        public static int BinarySearch<T>(IList<T> sortedCollection, T value) where T : IComparable<T>
        {
            if (sortedCollection == null)
            {
                return -1;
            }
            int low = 0;
            int high = sortedCollection.Count - 1;
            int middle = 0;
            while (high >= low)
            {
                middle = (low + high) / 2;
                T target = sortedCollection[middle];
                // Two nulls count as equal; in every other case CompareTo is called on the list
                // element.
                if ((value == null) && (target == null))
                {
                    return middle;
                }
                int compare = target.CompareTo(value);
                if (compare == 0)
                {
                    return middle;
                }
                if (compare > 0)
                {
                    high = middle - 1;
                    continue;
                }
                low = middle + 1;
            }
            // Example: searching 4 in [1, 3, 5] narrows low to 2 and high to 1, so the result is
            // ~2 = -3, and the caller recovers insertion point 2 with ~result.
            return ~low;
        }

        /// <summary>
        /// Polynomial approximation of the standard normal CDF. t is built from |z| (the sign
        /// branch keeps p·|z| positive), the five coefficients are applied to powers of t, and for
        /// negative z the result is mirrored with 1 - cdf. At z = 0, t = 1, the density is 0.39894
        /// and the coefficients sum to 1.25331, giving 1 - 0.5000 = 0.5000.
        /// </summary>
        public static double NormSCDF(double z)
        {
            double p = 0.2316419;
            double b1 = 0.31938153;
            double b2 = -0.356563782;
            double b3 = 1.781477937;
            double b4 = -1.821255978;
            double b5 = 1.330274429;
            double t;
            if (z >= 0.0)
            {
                t = 1.0 / (1.0 + p * z);
            }
            else
            {
                t = 1.0 / (1.0 - p * z);
            }
            double density = 1.0 / Math.Sqrt(2.0 * Math.PI) * Math.Exp(-(z * z) / 2.0);
            double cdf = 1.0 - density * (b1 * t + b2 * t * t + b3 * t * t * t + b4 * t * t * t * t + b5 * t * t * t * t * t);
            if (z >= 0.0)
            {
                return cdf;
            }
            return 1.0 - cdf;
        }

        /// <summary>
        /// Standard normal density; NormSINV uses it as the derivative in its Newton steps, and the
        /// vega, gamma and theta functions evaluate it at d1.
        /// </summary>
        public static double NormPDF(double z)
        {
            return Math.Exp(-z * z / 2.0) / Math.Sqrt(2.0 * Math.PI);
        }

        /// <summary>
        /// Inverse standard normal CDF by Newton's method from z = 0.5 using NormSCDF and NormPDF,
        /// stopping once the CDF at the new z is within 1e-07 of p. p outside (1e-07, 0.9999999)
        /// returns an infinity sentinel without iterating, and 100 steps without convergence return
        /// NROMINV_Overflow, so callers must test for all three sentinel values.
        /// </summary>
        public static double NormSINV(double p)
        {
            if (p >= 0.9999999)
            {
                return NROMINV_Positive_Infinite;
            }
            if (p <= 1e-07)
            {
                return NROMINV_Negative_Infinite;
            }
            int iteration = 0;
            double diff = 0.5;
            double z = 0.5;
            while (Math.Abs(diff) > 1e-07)
            {
                double cdf = NormSCDF(z);
                double pdf = NormPDF(z);
                // Example for p = 0.5: NormSCDF(0.5) ≈ 0.6915 and NormPDF(0.5) ≈ 0.3521, so the
                // first step moves z to 0.5 - 0.1915 / 0.3521 ≈ -0.044.
                z -= (cdf - p) / pdf;
                diff = p - NormSCDF(z);
                iteration++;
                if (iteration >= 100)
                {
                    return NROMINV_Overflow;
                }
            }
            return z;
        }

        /// <summary>
        /// Black-Scholes call price for spot sp, strike ex, rate rf, time ttm in the same units as
        /// the rate, and volatility sigma. Non-positive spot or negative time gives 0; zero time or
        /// volatility gives the intrinsic value sp - ex discounted by exp(-rf·ttm); a non-positive
        /// strike gives sp.
        /// </summary>
        public static double BS_CPrice(double sp, double ex, double rf, double ttm, double sigma)
        {
            if ((sp <= 0.0) || (ttm < 0.0))
            {
                return 0.0;
            }
            if ((ttm == 0.0) || (sigma == 0.0))
            {
                if (sp > ex)
                {
                    return ((sp - ex) * Math.Exp((double)(-ttm * rf)));
                }
                return 0.0;
            }
            if (ex <= 0.0)
            {
                return sp;
            }
            // z is d1 = (ln(sp/ex) + (rf + sigma²/2)·ttm) / (sigma·√ttm) and arg is d2 = d1 -
            // sigma·√ttm. Example: sp = ex = 100, rf = 0, ttm = 1, sigma = 0.2 gives d1 = 0.1, d2
            // = -0.1, N(d1) ≈ 0.5398, N(d2) ≈ 0.4602 and a price of about 7.97.
            double z = ((Math.Log((double)(sp / ex)) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double arg = z - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(z);
            double nd2 = NormSCDF(arg);
            return ((sp * nd1) - ((Math.Exp((double)(-rf * ttm)) * ex) * nd2));
        }

        /// <summary>
        /// Delta dispatcher: greeksMethod picks the plain, yield or futures formula and bCP picks
        /// call (true) or put; q matters only for PriceModel_BSQ.
        /// </summary>
        public static double BS_Delta(bool bCP, double sp, double ex, double r, double ttm, double sigma, double q, int greeksMethod)
        {
            switch (greeksMethod)
            {
                case PriceModel_BS:
                    if (bCP)
                    {
                        return CallDelta(sp, ex, r, ttm, sigma);
                    }
                    return PutDelta(sp, ex, r, ttm, sigma);

                case PriceModel_BSQ:
                    if (bCP)
                    {
                        return CallQDelta(sp, ex, r, ttm, sigma, q);
                    }
                    return PutQDelta(sp, ex, r, ttm, sigma, q);

                case PriceModel_BSFut:
                    if (bCP)
                    {
                        return FutCallDelta(sp, ex, r, ttm, sigma);
                    }
                    return FutPutDelta(sp, ex, r, ttm, sigma);
            }
            return 0.0;
        }

        /// <summary>
        /// Gamma here, like vega below, is the same for calls and puts within each model, so bCP is
        /// not consulted.
        /// </summary>
        public static double BS_Gamma(bool bCP, double sp, double ex, double r, double ttm, double sigma, double q, int greeksMethod)
        {
            switch (greeksMethod)
            {
                case PriceModel_BS:
                    return OptionGamma(sp, ex, r, ttm, sigma);

                case PriceModel_BSQ:
                    return OptionQGamma(sp, ex, r, ttm, sigma, q);

                case PriceModel_BSFut:
                    return FutOptionGamma(sp, ex, r, ttm, sigma);
            }
            return 0.0;
        }

        /// <summary>
        /// Implied-volatility dispatcher; pcp is the observed option price. The solvers' codes pass
        /// straight through: -1 for bad input or no convergence, 0 for expiry, a price below the
        /// minimum-volatility price, or vanishing vega.
        /// </summary>
        public static double BS_ImpliedVol(bool bCP, double sp, double ex, double r, double ttm, double q, double pcp, int greeksMethod)
        {
            switch (greeksMethod)
            {
                case PriceModel_BS:
                    if (bCP)
                    {
                        return ImpVol_CallNewton(sp, ex, r, ttm, pcp);
                    }
                    return ImpVol_PutNewton(sp, ex, r, ttm, pcp);

                case PriceModel_BSQ:
                    if (bCP)
                    {
                        return ImpVol_QCallNewton(sp, ex, r, ttm, pcp, q);
                    }
                    return ImpVol_QPutNewton(sp, ex, r, ttm, pcp, q);

                case PriceModel_BSFut:
                    if (bCP)
                    {
                        return ImpVol_FutCallNewton(sp, ex, r, ttm, pcp);
                    }
                    return ImpVol_FutPutNewton(sp, ex, r, ttm, pcp);
            }
            return 0.0;
        }

        /// <summary>
        /// Black-Scholes put price from N(-d2) and N(-d1). Unlike the call, a non-positive strike
        /// returns 0 before anything else; zero time or volatility gives the discounted intrinsic
        /// value ex - sp.
        /// </summary>
        public static double BS_PPrice(double sp, double ex, double rf, double ttm, double sigma)
        {
            if (((sp <= 0.0) || (ttm < 0.0)) || (ex <= 0.0))
            {
                return 0.0;
            }
            if ((ttm == 0.0) || (sigma == 0.0))
            {
                if (sp < ex)
                {
                    return ((ex - sp) * Math.Exp((double)(-ttm * rf)));
                }
                return 0.0;
            }
            double z = ((Math.Log((double)(sp / ex)) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double arg = z - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(-z);
            double nd2 = NormSCDF(-arg);
            return ((ex * Math.Exp((double)(-rf * ttm))) * nd2) - (sp * nd1);
        }

        /// <summary>
        /// Price dispatcher with the same model and call/put selection as BS_Delta; an unknown
        /// model gives 0.0.
        /// </summary>
        public static double BS_Price(bool bCP, double sp, double ex, double r, double ttm, double sigma, double q, int greeksMethod)
        {
            switch (greeksMethod)
            {
                case PriceModel_BS:
                    if (bCP)
                    {
                        return BS_CPrice(sp, ex, r, ttm, sigma);
                    }
                    return BS_PPrice(sp, ex, r, ttm, sigma);

                case PriceModel_BSQ:
                    if (bCP)
                    {
                        return BSQ_CPrice(sp, ex, r, ttm, sigma, q);
                    }
                    return BSQ_PPrice(sp, ex, r, ttm, sigma, q);

                case PriceModel_BSFut:
                    if (bCP)
                    {
                        return BSFut_CPrice(sp, ex, r, ttm, sigma);
                    }
                    return BSFut_PPrice(sp, ex, r, ttm, sigma);
            }
            return 0.0;
        }

        /// <summary>
        /// Rho dispatcher; the futures variants derive rho from the option price itself.
        /// </summary>
        public static double BS_Rho(bool bCP, double sp, double ex, double r, double ttm, double sigma, double q, int greeksMethod)
        {
            switch (greeksMethod)
            {
                case PriceModel_BS:
                    if (bCP)
                    {
                        return CallRho(sp, ex, r, ttm, sigma);
                    }
                    return PutRho(sp, ex, r, ttm, sigma);

                case PriceModel_BSQ:
                    if (bCP)
                    {
                        return CallQRho(sp, ex, r, ttm, sigma, q);
                    }
                    return PutQRho(sp, ex, r, ttm, sigma, q);

                case PriceModel_BSFut:
                    if (bCP)
                    {
                        return FutCallRho(sp, ex, r, ttm, sigma);
                    }
                    return FutPutRho(sp, ex, r, ttm, sigma);
            }
            return 0.0;
        }

        /// <summary>
        /// Theta dispatcher; each variant returns the change per unit of ttm, not per day.
        /// </summary>
        public static double BS_Theta(bool bCP, double sp, double ex, double r, double ttm, double sigma, double q, int greeksMethod)
        {
            switch (greeksMethod)
            {
                case PriceModel_BS:
                    if (bCP)
                    {
                        return CallTheta(sp, ex, r, ttm, sigma);
                    }
                    return PutTheta(sp, ex, r, ttm, sigma);

                case PriceModel_BSQ:
                    if (bCP)
                    {
                        return CallQTheta(sp, ex, r, ttm, sigma, q);
                    }
                    return PutQTheta(sp, ex, r, ttm, sigma, q);

                case PriceModel_BSFut:
                    if (bCP)
                    {
                        return FutCallTheta(sp, ex, r, ttm, sigma);
                    }
                    return FutPutTheta(sp, ex, r, ttm, sigma);
            }
            return 0.0;
        }

        /// <summary>
        /// Vega dispatcher; as with gamma, calls and puts share one formula per model.
        /// </summary>
        public static double BS_Vega(bool bCP, double sp, double ex, double r, double ttm, double sigma, double q, int greeksMethod)
        {
            switch (greeksMethod)
            {
                case PriceModel_BS:
                    return OptionVega(sp, ex, r, ttm, sigma);

                case PriceModel_BSQ:
                    return OptionQVega(sp, ex, r, ttm, sigma, q);

                case PriceModel_BSFut:
                    return FutOptionVega(sp, ex, r, ttm, sigma);
            }
            return 0.0;
        }

        /// <summary>
        /// Call on a futures price fp: d1 drops the rate term, and the whole fp·N(d1) - ex·N(d2) is
        /// discounted by exp(-rf·ttm). Guards match BS_CPrice, including returning fp for a
        /// non-positive strike.
        /// </summary>
        public static double BSFut_CPrice(double fp, double ex, double rf, double ttm, double sigma)
        {
            if ((fp <= 0.0) || (ttm < 0.0))
            {
                return 0.0;
            }
            if ((ttm == 0.0) || (sigma == 0.0))
            {
                if (fp > ex)
                {
                    return ((fp - ex) * Math.Exp((double)(-ttm * rf)));
                }
                return 0.0;
            }
            if (ex <= 0.0)
            {
                return fp;
            }
            double z = ((Math.Log((double)(fp / ex)) + (0.5 * sigma * sigma * ttm)) / Math.Sqrt(ttm)) / sigma;
            double arg = z - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(z);
            double nd2 = NormSCDF(arg);
            return (Math.Exp((double)(-rf * ttm)) * ((fp * nd1) - (ex * nd2)));
        }

        /// <summary>
        /// Put on a futures price: exp(-rf·ttm)·(ex·N(-d2) - fp·N(-d1)), with a non-positive strike
        /// giving 0.
        /// </summary>
        public static double BSFut_PPrice(double fp, double ex, double rf, double ttm, double sigma)
        {
            if ((fp <= 0.0) || (ttm < 0.0))
            {
                return 0.0;
            }
            if ((ttm == 0.0) || (sigma == 0.0))
            {
                if (fp < ex)
                {
                    return ((ex - fp) * Math.Exp((double)(-ttm * rf)));
                }
                return 0.0;
            }
            if (ex <= 0.0)
            {
                return 0.0;
            }
            double z = ((Math.Log((double)(fp / ex)) + (0.5 * sigma * sigma * ttm)) / Math.Sqrt(ttm)) / sigma;
            double arg = z - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(-z);
            double nd2 = NormSCDF(-arg);
            return (Math.Exp((double)(-rf * ttm)) * ((ex * nd2) - (fp * nd1)));
        }

        /// <summary>
        /// Call with continuous yield q: d1 uses rf - q and the spot leg is discounted by
        /// exp(-q·ttm). The zero-time or zero-volatility test comes first here, and its intrinsic
        /// value is scaled by exp(-ttm·(rf - q)).
        /// </summary>
        public static double BSQ_CPrice(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((ttm == 0.0) || (sigma == 0.0))
            {
                if (sp > ex)
                {
                    return ((sp - ex) * Math.Exp((double)(-ttm * (rf - q))));
                }
                return 0.0;
            }
            if ((sp <= 0.0) || (ttm < 0.0))
            {
                return 0.0;
            }
            if (ex <= 0.0)
            {
                return sp;
            }
            double z = ((Math.Log((double)(sp / ex)) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double arg = z - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(z);
            double nd2 = NormSCDF(arg);
            return ((sp * Math.Exp((double)(-q * ttm))) * nd1) - ((Math.Exp((double)(-rf * ttm)) * ex) * nd2);
        }

        /// <summary>
        /// Put with continuous yield q: ex·exp(-rf·ttm)·N(-d2) - sp·exp(-q·ttm)·N(-d1).
        /// </summary>
        public static double BSQ_PPrice(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((sp <= 0.0) || (ttm < 0.0))
            {
                return 0.0;
            }
            if ((ttm == 0.0) || (sigma == 0.0))
            {
                if (sp < ex)
                {
                    return ((ex - sp) * Math.Exp((double)(-ttm * (rf - q))));
                }
                return 0.0;
            }
            if (ex <= 0.0)
            {
                return 0.0;
            }
            double z = ((Math.Log((double)(sp / ex)) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double arg = z - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(-z);
            double nd2 = NormSCDF(-arg);
            return ((ex * Math.Exp((double)(-rf * ttm))) * nd2) - ((sp * Math.Exp((double)(-q * ttm))) * nd1);
        }

        /// <summary>
        /// Vega sp·√ttm·φ(d1), the price change per unit of sigma, so a 0.01 rise in sigma moves
        /// the price by about a hundredth of it. Returns 0 near expiry (ttm ≤ 1e-07), for zero
        /// sigma, and for non-positive spot or strike; the implied-volatility solvers treat that 0
        /// as a stop signal.
        /// </summary>
        public static double OptionVega(double sp, double ex, double rf, double ttm, double sigma)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0) || (ex <= 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            return sp * Math.Sqrt(ttm) * NormPDF(d1);
        }

        /// <summary>
        /// Yield version of vega: d1 uses rf - q and the result is scaled by exp(-q·ttm).
        /// </summary>
        public static double OptionQVega(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            return sp * Math.Sqrt(ttm) * NormPDF(d1) * Math.Exp(-q * ttm);
        }

        /// <summary>
        /// Futures version: d1 without the rate term, and fp discounted by exp(-rf·ttm).
        /// </summary>
        public static double FutOptionVega(double fp, double ex, double rf, double ttm, double sigma)
        {
            if ((fp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(fp / ex) + (0.5 * sigma * sigma * ttm)) / Math.Sqrt(ttm)) / sigma;
            return fp * Math.Exp(-rf * ttm) * Math.Sqrt(ttm) * NormPDF(d1);
        }

        /// <summary>
        /// Gamma φ(d1) / (sp·sigma·√ttm), with the same near-expiry, zero-volatility and spot guard
        /// as vega.
        /// </summary>
        public static double OptionGamma(double sp, double ex, double rf, double ttm, double sigma)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            return NormPDF(d1) / sp / sigma / Math.Sqrt(ttm);
        }

        /// <summary>
        /// Yield gamma: the plain formula with d1 using rf - q, scaled by exp(-q·ttm).
        /// </summary>
        public static double OptionQGamma(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            return NormPDF(d1) * Math.Exp(-q * ttm) / sp / sigma / Math.Sqrt(ttm);
        }

        /// <summary>
        /// Futures gamma: φ(d1)·exp(-rf·ttm) / (fp·sigma·√ttm).
        /// </summary>
        public static double FutOptionGamma(double fp, double ex, double rf, double ttm, double sigma)
        {
            if ((fp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(fp / ex) + (0.5 * sigma * sigma * ttm)) / Math.Sqrt(ttm)) / sigma;
            return NormPDF(d1) * Math.Exp(-rf * ttm) / fp / sigma / Math.Sqrt(ttm);
        }

        /// <summary>
        /// Theta as the change with time passing: minus the sum of the volatility term
        /// φ(d1)·sp·sigma / (2√ttm) and rf·ex·exp(-rf·ttm)·N(d2). The value is per unit of ttm.
        /// </summary>
        public static double CallTheta(double sp, double ex, double rf, double ttm, double sigma)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd2 = NormSCDF(d2);
            return -(NormPDF(d1) * sp * sigma / Math.Sqrt(ttm) / 2.0 + rf * ex * Math.Exp(-rf * ttm) * nd2);
        }

        /// <summary>
        /// The rate term enters with the opposite sign and N(-d2), so a deep in-the-money put can
        /// have positive theta.
        /// </summary>
        public static double PutTheta(double sp, double ex, double rf, double ttm, double sigma)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd2 = NormSCDF(-d2);
            return -(NormPDF(d1) * sp * sigma / Math.Sqrt(ttm) / 2.0 - rf * ex * Math.Exp(-rf * ttm) * nd2);
        }

        /// <summary>
        /// Yield call theta: the volatility term is scaled by exp(-q·ttm), and
        /// q·sp·exp(-q·ttm)·N(d1) is subtracted inside the bracket, so it raises theta.
        /// </summary>
        public static double CallQTheta(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(d1);
            double nd2 = NormSCDF(d2);
            return -(NormPDF(d1) * sp * sigma * Math.Exp(-q * ttm) / Math.Sqrt(ttm) / 2.0 + rf * ex * Math.Exp(-rf * ttm) * nd2 - q * sp * nd1 * Math.Exp(-q * ttm));
        }

        /// <summary>
        /// Yield put theta: the signs of the rate and yield terms flip relative to the call, using
        /// N(-d2) and N(-d1).
        /// </summary>
        public static double PutQTheta(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(-d1);
            double nd2 = NormSCDF(-d2);
            return -(NormPDF(d1) * sp * sigma * Math.Exp(-q * ttm) / Math.Sqrt(ttm) / 2.0 - rf * ex * Math.Exp(-rf * ttm) * nd2 + q * sp * nd1 * Math.Exp(-q * ttm));
        }

        /// <summary>
        /// Futures call theta: the volatility term uses the discounted future fp·exp(-rf·ttm), and
        /// the rate acts on both legs, +rf·fp·e·N(d1) and -rf·ex·e·N(d2) after the outer minus.
        /// </summary>
        public static double FutCallTheta(double fp, double ex, double rf, double ttm, double sigma)
        {
            if ((fp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(fp / ex) + (0.5 * sigma * sigma * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(d1);
            double nd2 = NormSCDF(d2);
            return -(NormPDF(d1) * (fp * Math.Exp(-ttm * rf)) * sigma / Math.Sqrt(ttm) / 2.0 - rf * Math.Exp(-rf * ttm) * fp * nd1 + rf * ex * Math.Exp(-rf * ttm) * nd2);
        }

        /// <summary>
        /// Futures put theta: the same terms with N(-d1) and N(-d2) and the leg signs reversed.
        /// </summary>
        public static double FutPutTheta(double fp, double ex, double rf, double ttm, double sigma)
        {
            if ((fp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(fp / ex) + (0.5 * sigma * sigma * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd1 = NormSCDF(-d1);
            double nd2 = NormSCDF(-d2);
            return -(NormPDF(d1) * (fp * Math.Exp(-rf * ttm)) * sigma / Math.Sqrt(ttm) / 2.0 + rf * fp * Math.Exp(-rf * ttm) * nd1 - rf * ex * Math.Exp(-rf * ttm) * nd2);
        }

        /// <summary>
        /// Call delta N(d1). Near expiry it returns the step 1 at or above the strike, else 0; zero
        /// volatility or non-positive spot gives 0 whatever the moneyness.
        /// </summary>
        public static double CallDelta(double sp, double ex, double rf, double ttm, double sigma)
        {
            if ((sp <= 0.0) || (sigma == 0.0))
            {
                return 0.0;
            }
            if (ttm <= 1e-07)
            {
                if (sp >= ex)
                {
                    return 1.0;
                }
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            return NormSCDF(d1);
        }

        /// <summary>
        /// Put delta N(d1) - 1, with -1 at or below the strike near expiry, so spot equal to strike
        /// counts as in the money for both the call and the put.
        /// </summary>
        public static double PutDelta(double sp, double ex, double rf, double ttm, double sigma)
        {
            if ((sp <= 0.0) || (sigma == 0.0))
            {
                return 0.0;
            }
            if (ttm <= 1e-07)
            {
                if (sp <= ex)
                {
                    return -1.0;
                }
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            return NormSCDF(d1) - 1.0;
        }

        /// <summary>
        /// Yield call delta exp(-q·ttm)·N(d1); the near-expiry step is the unscaled 1 or 0.
        /// </summary>
        public static double CallQDelta(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((sp <= 0.0) || (sigma == 0.0))
            {
                return 0.0;
            }
            if (ttm <= 1e-07)
            {
                if (sp >= ex)
                {
                    return 1.0;
                }
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            return Math.Exp(-q * ttm) * NormSCDF(d1);
        }

        /// <summary>
        /// Yield put delta (N(d1) - 1)·exp(-q·ttm), with the same near-expiry step as PutDelta.
        /// </summary>
        public static double PutQDelta(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((sp <= 0.0) || (sigma == 0.0))
            {
                return 0.0;
            }
            if (ttm <= 1e-07)
            {
                if (sp <= ex)
                {
                    return -1.0;
                }
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            return (NormSCDF(d1) - 1.0) * Math.Exp(-q * ttm);
        }

        /// <summary>
        /// Futures call delta N(d1)·exp(-rf·ttm), the sensitivity to the futures price.
        /// </summary>
        public static double FutCallDelta(double fp, double ex, double rf, double ttm, double sigma)
        {
            if ((fp <= 0.0) || (sigma == 0.0))
            {
                return 0.0;
            }
            if (ttm <= 1e-07)
            {
                if (fp >= ex)
                {
                    return 1.0;
                }
                return 0.0;
            }
            double d1 = ((Math.Log(fp / ex) + (0.5 * sigma * sigma * ttm)) / Math.Sqrt(ttm)) / sigma;
            return NormSCDF(d1) * Math.Exp(-rf * ttm);
        }

        /// <summary>
        /// Futures put delta -N(-d1)·exp(-rf·ttm), equal to (N(d1) - 1)·exp(-rf·ttm).
        /// </summary>
        public static double FutPutDelta(double fp, double ex, double rf, double ttm, double sigma)
        {
            if ((fp <= 0.0) || (sigma == 0.0))
            {
                return 0.0;
            }
            if (ttm <= 1e-07)
            {
                if (fp <= ex)
                {
                    return -1.0;
                }
                return 0.0;
            }
            double d1 = ((Math.Log(fp / ex) + (0.5 * sigma * sigma * ttm)) / Math.Sqrt(ttm)) / sigma;
            return -(NormSCDF(-d1) * Math.Exp(-rf * ttm));
        }

        /// <summary>
        /// Call rho ttm·ex·exp(-rf·ttm)·N(d2), per unit change of rf.
        /// </summary>
        public static double CallRho(double sp, double ex, double rf, double ttm, double sigma)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd2 = NormSCDF(d2);
            return ttm * Math.Exp(-rf * ttm) * nd2 * ex;
        }

        /// <summary>
        /// Put rho -ttm·ex·exp(-rf·ttm)·N(-d2).
        /// </summary>
        public static double PutRho(double sp, double ex, double rf, double ttm, double sigma)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd2 = NormSCDF(-d2);
            return -ttm * Math.Exp(-rf * ttm) * nd2 * ex;
        }

        /// <summary>
        /// d2 here includes q through d1, while the remaining factor is the same as in CallRho.
        /// </summary>
        public static double CallQRho(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd2 = NormSCDF(d2);
            return ttm * Math.Exp(-rf * ttm) * nd2 * ex;
        }

        /// <summary>
        /// Yield put rho: the PutRho factor with d2 taken from the yield d1.
        /// </summary>
        public static double PutQRho(double sp, double ex, double rf, double ttm, double sigma, double q)
        {
            if ((sp <= 0.0) || (ttm <= 1e-07) || (sigma == 0.0))
            {
                return 0.0;
            }
            double d1 = ((Math.Log(sp / ex) + ((rf - q + (0.5 * sigma * sigma)) * ttm)) / Math.Sqrt(ttm)) / sigma;
            double d2 = d1 - (sigma * Math.Sqrt(ttm));
            double nd2 = NormSCDF(-d2);
            return -ttm * Math.Exp(-rf * ttm) * nd2 * ex;
        }

        /// <summary>
        /// For an option on a future only the discounting depends on the rate, so rho is -ttm times
        /// the option price.
        /// </summary>
        public static double FutCallRho(double fp, double ex, double rf, double ttm, double sigma)
        {
            return -ttm * BSFut_CPrice(fp, ex, rf, ttm, sigma);
        }

        public static double FutPutRho(double fp, double ex, double rf, double ttm, double sigma)
        {
            return -ttm * BSFut_PPrice(fp, ex, rf, ttm, sigma);
        }

        /// <summary>
        /// Newton's method on sigma for a call priced at cp: each step subtracts (model price - cp)
        /// / vega. Returns -1 for non-positive spot or price, 0 near expiry or when cp lies below
        /// the price at IV_Minimum (no volatility reaches it), and 0 when vega drops under 1e-8.
        /// Unless a step of at most IV_Minimum comes within 20 updates, the 21st update returns -1.
        /// </summary>
        public static double ImpVol_CallNewton(double sp, double ex, double rf, double ttm, double cp)
        {
            if ((sp <= 0.0) || (cp <= 0.0))
            {
                return -1.0;
            }
            if (ttm <= 1e-07)
            {
                return 0.0;
            }
            if (cp < BS_CPrice(sp, ex, rf, ttm, IV_Minimum))
            {
                return 0.0;
            }
            // Starting guess √|2·ln(sp/ex + rf·ttm) / ttm|. Example: sp 110, ex 100, rf 0, ttm 1
            // gives √(2·0.0953) ≈ 0.437.
            double sigma = Math.Pow(Math.Abs(Math.Log(sp / ex + rf * ttm) * 2.0 / ttm), 0.5);
            double step = 0.5;
            int iteration = 1;
            double vega = 1.0;
            while (Math.Abs(step) > IV_Minimum)
            {
                vega = OptionVega(sp, ex, rf, ttm, sigma);
                if ((vega == 0.0) || (Math.Abs(vega) < Math.Pow(10.0, -8.0)))
                {
                    return 0.0;
                }
                step = (BS_CPrice(sp, ex, rf, ttm, sigma) - cp) / vega;
                sigma -= step;
                if (iteration > 20)
                {
                    return -1.0;
                }
                iteration++;
            }
            return sigma;
        }

        /// <summary>
        /// Same scheme as the call solver, with put prices; its vega cut-off is 1e-7 instead of
        /// 1e-8.
        /// </summary>
        public static double ImpVol_PutNewton(double sp, double ex, double rf, double ttm, double cp)
        {
            if ((sp <= 0.0) || (cp <= 0.0))
            {
                return -1.0;
            }
            if (ttm <= 1e-07)
            {
                return 0.0;
            }
            if (cp < BS_PPrice(sp, ex, rf, ttm, IV_Minimum))
            {
                return 0.0;
            }
            double sigma = Math.Pow(Math.Abs(Math.Log(sp / ex + rf * ttm) * 2.0 / ttm), 0.5);
            double step = 1.0;
            double vega = 1.0;
            int iteration = 1;
            while (Math.Abs(step) > IV_Minimum)
            {
                vega = OptionVega(sp, ex, rf, ttm, sigma);
                if ((vega == 0.0) || (Math.Abs(vega) < Math.Pow(10.0, -7.0)))
                {
                    return 0.0;
                }
                step = (BS_PPrice(sp, ex, rf, ttm, sigma) - cp) / vega;
                sigma -= step;
                if (iteration > 20)
                {
                    return -1.0;
                }
                iteration++;
            }
            return sigma;
        }

        /// <summary>
        /// Yield call solver: prices from BSQ_CPrice, vega from OptionQVega, and a starting guess
        /// with rf - q in place of rf.
        /// </summary>
        public static double ImpVol_QCallNewton(double sp, double ex, double rf, double ttm, double cp, double q)
        {
            if ((sp <= 0.0) || (cp <= 0.0))
            {
                return -1.0;
            }
            if (ttm <= 1e-07)
            {
                return 0.0;
            }
            if (cp < BSQ_CPrice(sp, ex, rf, ttm, IV_Minimum, q))
            {
                return 0.0;
            }
            double sigma = Math.Pow(Math.Abs(Math.Log(sp / ex + (rf - q) * ttm) * 2.0 / ttm), 0.5);
            double step = 0.5;
            double vega = 1.0;
            int iteration = 1;
            while (Math.Abs(step) > IV_Minimum)
            {
                vega = OptionQVega(sp, ex, rf, ttm, sigma, q);
                if ((vega == 0.0) || (Math.Abs(vega) < Math.Pow(10.0, -7.0)))
                {
                    return 0.0;
                }
                step = (BSQ_CPrice(sp, ex, rf, ttm, sigma, q) - cp) / vega;
                sigma -= step;
                if (iteration > 20)
                {
                    return -1.0;
                }
                iteration++;
            }
            return sigma;
        }

        /// <summary>
        /// Yield put solver, built like the yield call solver on BSQ_PPrice.
        /// </summary>
        public static double ImpVol_QPutNewton(double sp, double ex, double rf, double ttm, double cp, double q)
        {
            if ((sp <= 0.0) || (cp <= 0.0))
            {
                return -1.0;
            }
            if (ttm <= 1e-07)
            {
                return 0.0;
            }
            if (cp < BSQ_PPrice(sp, ex, rf, ttm, IV_Minimum, q))
            {
                return 0.0;
            }
            double sigma = Math.Pow(Math.Abs(Math.Log(sp / ex + (rf - q) * ttm) * 2.0 / ttm), 0.5);
            double step = 1.0;
            double vega = 1.0;
            int iteration = 1;
            while (Math.Abs(step) > IV_Minimum)
            {
                vega = OptionQVega(sp, ex, rf, ttm, sigma, q);
                if ((vega == 0.0) || (Math.Abs(vega) < Math.Pow(10.0, -7.0)))
                {
                    return 0.0;
                }
                step = (BSQ_PPrice(sp, ex, rf, ttm, sigma, q) - cp) / vega;
                sigma -= step;
                if (iteration > 20)
                {
                    return -1.0;
                }
                iteration++;
            }
            return sigma;
        }

        /// <summary>
        /// Futures call solver on BSFut_CPrice and FutOptionVega; its starting guess takes the
        /// logarithm of fp/ex alone and adds rf·ttm outside it.
        /// </summary>
        public static double ImpVol_FutCallNewton(double fp, double ex, double rf, double ttm, double cp)
        {
            if ((fp <= 0.0) || (cp <= 0.0))
            {
                return -1.0;
            }
            if (ttm <= 1e-07)
            {
                return 0.0;
            }
            if (cp < BSFut_CPrice(fp, ex, rf, ttm, IV_Minimum))
            {
                return 0.0;
            }
            double sigma = Math.Pow(Math.Abs(Math.Log(fp / ex) + rf * ttm) * 2.0 / ttm, 0.5);
            double step = 0.5;
            int iteration = 1;
            double vega = 1.0;
            while (Math.Abs(step) > IV_Minimum)
            {
                vega = FutOptionVega(fp, ex, rf, ttm, sigma);
                if ((vega == 0.0) || (Math.Abs(vega) < Math.Pow(10.0, -8.0)))
                {
                    return 0.0;
                }
                step = (BSFut_CPrice(fp, ex, rf, ttm, sigma) - cp) / vega;
                sigma -= step;
                if (iteration > 20)
                {
                    return -1.0;
                }
                iteration++;
            }
            return sigma;
        }

        /// <summary>
        /// Futures put solver; its starting guess has the same form as the spot solvers'.
        /// </summary>
        public static double ImpVol_FutPutNewton(double fp, double ex, double rf, double ttm, double cp)
        {
            if ((fp <= 0.0) || (cp <= 0.0))
            {
                return -1.0;
            }
            if (ttm <= 1e-07)
            {
                return 0.0;
            }
            if (cp < BSFut_PPrice(fp, ex, rf, ttm, IV_Minimum))
            {
                return 0.0;
            }
            double sigma = Math.Pow(Math.Abs(Math.Log(fp / ex + rf * ttm) * 2.0 / ttm), 0.5);
            double step = 1.0;
            double vega = 1.0;
            int iteration = 1;
            while (Math.Abs(step) > IV_Minimum)
            {
                vega = FutOptionVega(fp, ex, rf, ttm, sigma);
                if ((vega == 0.0) || (Math.Abs(vega) < Math.Pow(10.0, -7.0)))
                {
                    return 0.0;
                }
                step = (BSFut_PPrice(fp, ex, rf, ttm, sigma) - cp) / vega;
                sigma -= step;
                if (iteration > 20)
                {
                    return -1.0;
                }
                iteration++;
            }
            return sigma;
        }

        /// <summary>
        /// modName is an assembly name or a .dll path, optionally followed by '#' and a type name.
        /// Returns the Assembly when there is no '#' (or it is the first character), the created
        /// instance when the type is found, and otherwise a string describing the failure, so
        /// callers must check the result's type. A .dll extension loads from that path; anything
        /// else is loaded by assembly name.
        /// </summary>
        public static object CreateAssemblyObject(string modName)
        {
            int index = modName.IndexOf('#');
            string assemblyName = (index > 0) ? modName.Substring(0, index) : modName;
            Assembly assembly = null;
            try
            {
                if (Path.GetExtension(assemblyName).ToLower() == ".dll")
                {
                    assembly = Assembly.LoadFrom(assemblyName);
                }
                else
                {
                    assembly = Assembly.Load(new AssemblyName(assemblyName));
                }
            }
            catch (Exception exception)
            {
                // A load failure is both shown in a message box and returned as text.
                MessageBox.Show("Load assembly fail: " + assemblyName + "\n" + exception.Message);
                return "Load assembly fail: " + assemblyName + "\n" + exception.Message;
            }
            if (assembly == null)
            {
                return "Load assembly fail: " + assemblyName;
            }
            if (index <= 0)
            {
                return assembly;
            }
            string typeName = modName.Substring(index + 1);
            object instance = null;
            try
            {
                instance = assembly.CreateInstance(typeName);
                if (instance != null)
                {
                    return instance;
                }
            }
            catch (Exception exception2)
            {
                // Constructor exceptions come wrapped in a TargetInvocationException, so the inner
                // exception's message and stack trace are the ones reported.
                if (exception2.InnerException != null)
                {
                    exception2 = exception2.InnerException;
                }
                return ("asmb->CreateInstance fail: " + typeName + "\r\nMsg=" + exception2.Message + "\r\n" + exception2.StackTrace.ToString());
            }
            // CreateInstance returns null when the assembly has no type of that name.
            return ("Cannot create object: " + typeName);
        }

        /// <summary>
        /// Creates or opens subkey under HKEY_CURRENT_USER; errmsg is empty on success, and a null
        /// key comes with an error message.
        /// </summary>
        public static Microsoft.Win32.RegistryKey CreateSubKey(string subkey, out string errmsg)
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
            key = key.CreateSubKey(subkey);
            if(key == null)
            {
                errmsg = "Create reg key fail! 儲存機碼建立失敗!";
                return key;
            }
            errmsg = string.Empty;
            return key;
        }

        /// <summary>
        /// Resolves a value to an item of a drop-down cell by text: the cell's own Items are
        /// searched when it has any, otherwise the column's, and the first item whose ToString
        /// equals curobj's wins. Null means no match or a null value.
        /// </summary>
        public static object dgvComboBoxColumn_ItemsFind(DataGridViewComboBoxColumn col, DataGridViewComboBoxCell cbcell, object curobj)
        {
            if (curobj == null)
            {
                return null;
            }
            DataGridViewComboBoxCell.ObjectCollection items = null;
            if (cbcell != null)
            {
                items = cbcell.Items;
                if (items.Count <= 0)
                {
                    items = col.Items;
                }
            }
            else
            {
                items = col.Items;
            }
            string strValue = curobj.ToString();
            foreach (object current in items)
            {
                if (current.ToString() == strValue)
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// DataError handler for a combo column: a cell value that is not an item instance is
        /// swapped for the item with the same text, or, with autoAddItem, added to the column as it
        /// is. A negative row index or a null value leaves everything as it was.
        /// </summary>
        public static void dgvComboBoxColumn_DataError(DataGridView dgv, int rowIndex, DataGridViewComboBoxColumn col, bool autoAddItem)
        {
            if (rowIndex >= 0)
            {
                DataGridViewRow row = dgv.Rows[rowIndex];
                DataGridViewCell cell = row.Cells[col.Index];
                object curobj = cell.Value;
                if (curobj != null)
                {
                    object found = dgvComboBoxColumn_ItemsFind(col, cell as DataGridViewComboBoxCell, curobj);
                    if (found != null)
                    {
                        cell.Value = found;
                    }
                    else if (autoAddItem)
                    {
                        col.Items.Add(curobj);
                    }
                }
            }
        }

        /// <summary>
        /// With event args it validates one edited cell: success when the formatted value's text
        /// matches an item of neededType; otherwise that row alone gets the not-found error when
        /// the formatted value is a non-null non-neededType, or is cleared when it is null. With e
        /// null, every row from the last down to 0 is checked against its stored value.
        /// </summary>
        public static void dgvComboBoxColumn_CellValidating(DataGridView dgv, DataGridViewCellValidatingEventArgs e, DataGridViewComboBoxColumn col, Type neededType)
        {
            int rowIndex;
            if (e == null)
            {
                // Rows.Count - 1 includes the new-row placeholder when AllowUserToAddRows is set.
                rowIndex = dgv.Rows.Count - 1;
            }
            else
            {
                rowIndex = e.RowIndex;
                DataGridViewCell cell = dgv.Rows[rowIndex].Cells[col.Index];
                object found = dgvComboBoxColumn_ItemsFind(col, cell as DataGridViewComboBoxCell, e.FormattedValue);
                if ((found != null) && neededType.IsInstanceOfType(found))
                {
                    cell.ErrorText = null;
                    return;
                }
            }
            while (rowIndex >= 0)
            {
                DataGridViewCell rowCell = dgv.Rows[rowIndex].Cells[col.Index];
                object value = (e == null) ? rowCell.Value : e.FormattedValue;
                if ((value != null) && !neededType.IsInstanceOfType(value))
                {
                    rowCell.ErrorText = "找不到" + col.HeaderText;
                }
                else
                {
                    rowCell.ErrorText = null;
                }
                if (e != null)
                {
                    return;
                }
                rowIndex -= 1;
            }
        }

        /// <summary>
        /// Both directions use Encoding.Default, so text comes back from DecryptToString only where
        /// that encoding is the same and can represent it.
        /// </summary>
        public static byte[] Encrypt(string dataString, string key)
        {
            return Encrypt(Encoding.Default.GetBytes(dataString), key);
        }

        /// <summary>
        /// AES through RijndaelManaged defaults (CBC mode, PKCS7 padding), keyed by the 16-byte MD5
        /// digest of the ASCII key text, which is also passed as the IV. Padding always adds bytes,
        /// so 20 input bytes give 32 and 16 give 32.
        /// </summary>
        public static byte[] Encrypt(byte[] dataBytes, string key)
        {
            byte[] keyBytes = MD5Provider.ComputeHash(Encoding.ASCII.GetBytes(key));
            return AESProvider.CreateEncryptor(keyBytes, keyBytes).TransformFinalBlock(dataBytes, 0, dataBytes.Length);
        }

        /// <summary>
        /// Reverses Encrypt with the same key derivation; an empty array comes back unchanged, and
        /// a wrong key or damaged data can make TransformFinalBlock throw a CryptographicException.
        /// </summary>
        public static byte[] DecryptToBytes(byte[] encBytes, string key)
        {
            if (encBytes.Length > 0)
            {
                byte[] keyBytes = MD5Provider.ComputeHash(Encoding.ASCII.GetBytes(key));
                return AESProvider.CreateDecryptor(keyBytes, keyBytes).TransformFinalBlock(encBytes, 0, encBytes.Length);
            }
            return encBytes;
        }

        public static string DecryptToString(byte[] encBytes, string key)
        {
            byte[] bytes = DecryptToBytes(encBytes, key);
            if (bytes == null)
            {
                return null;
            }
            return Encoding.Default.GetString(bytes);
        }

        /// <summary>
        /// Reads a binary registry value as an XML-serialized TObj, decrypting with the default key
        /// first when decrypt is set. A missing value gives default(TObj), and so does any
        /// deserialization failure; a value that is not REG_BINARY fails the byte[] cast.
        /// </summary>
        public static TObj GetRegistryKeyObj<TObj>(Microsoft.Win32.RegistryKey rk, string name, bool decrypt)
        {
            object value = rk.GetValue(name);
            if (value == null)
            {
                return default(TObj);
            }
            return DeSerializeImpl<TObj>(decrypt ? DecryptToBytes((byte[])value, DefaultEncKey_) : ((byte[])value));
        }

        /// <summary>
        /// Counterpart of GetRegistryKeyObj: the same decrypt flag must be used on both sides,
        /// because plain and encrypted bytes are stored alike as REG_BINARY.
        /// </summary>
        public static void SetRegistryKeyObj<TObj>(Microsoft.Win32.RegistryKey rk, string name, TObj obj, bool encrypt)
        {
            byte[] bytes = SerializeImpl<TObj>(obj);
            rk.SetValue(name, encrypt ? Encrypt(bytes, DefaultEncKey_) : bytes, Microsoft.Win32.RegistryValueKind.Binary);
        }

        /// <summary>
        /// Reads at most 254 characters, since the 255-char buffer includes the terminator; an
        /// empty value or missing key returns strDefault.
        /// </summary>
        public static string GetIniKeyValue(string strSection, string strKey, string strDefault, string strFilePath)
        {
            StringBuilder retVal = new StringBuilder(255);
            int length = GetPrivateProfileString(strSection, strKey, strDefault, retVal, 255, strFilePath);
            if (length > 0)
            {
                return retVal.ToString();
            }
            return strDefault;
        }

        public static int GetIniKeyValue(string strSection, string strKey, int iDefault, string strFilePath)
        {
            return GetPrivateProfileInt(strSection, strKey, iDefault, strFilePath);
        }

        /// <summary>
        /// The default is passed to the API as text, and anything that fails to parse under the
        /// current culture also falls back to dDefault.
        /// </summary>
        public static double GetIniKeyValue(string strSection, string strKey, double dDefault, string strFilePath)
        {
            StringBuilder retVal = new StringBuilder(255);
            int length = GetPrivateProfileString(strSection, strKey, dDefault.ToString(), retVal, 255, strFilePath);
            double result;
            if (length > 0)
            {
                try
                {
                    result = double.Parse(retVal.ToString());
                }
                catch
                {
                    result = dDefault;
                }
            }
            else
            {
                return dDefault;
            }
            return result;
        }

        /// <summary>
        /// Resolves the local host through DNS (an empty name means this machine) and returns the
        /// first IPv4 address listed; with none, indexing the empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string GetLocalIPv4()
        {
            IPAddress[] addresses = Array.FindAll<IPAddress>(Dns.GetHostEntry(string.Empty).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
            return addresses[0].ToString();
        }

        /// <summary>
        /// Cuts a module name out of symbolKey: the text after the first cspl, up to a second cspl
        /// or the end, becomes modName (trimmed), and that part with its separators is removed. A
        /// '.' is inserted at the cut unless one precedes it. Returns the index past that dot, the
        /// cut position if none was added, or -1 when there is no cspl, leaving both strings
        /// untouched. Example with '#': "ABC#mod#XYZ" gives modName "mod", symbolKey "ABC.XYZ" and
        /// 4.
        /// </summary>
        public static int GetModName(ref string symbolKey, ref string modName, char cspl)
        {
            int index = symbolKey.IndexOf(cspl);
            if (index < 0)
            {
                return index;
            }
            int end = symbolKey.IndexOf(cspl, index + 1);
            if (end > 0)
            {
                modName = symbolKey.Substring(index + 1, end - index - 1).Trim();
                symbolKey = symbolKey.Remove(index, (end - index) + 1);
            }
            else
            {
                modName = symbolKey.Substring(index + 1).Trim();
                symbolKey = symbolKey.Remove(index);
            }
            if ((index > 0) && (symbolKey[index - 1] != '.'))
            {
                symbolKey = symbolKey.Insert(index++, ".");
            }
            return index;
        }

        /// <summary>
        /// Strips a signed offset from modName: the text after the first '+' or '-' is parsed as an
        /// int, negated for '-', and modName keeps only the trimmed part before the sign, so
        /// "mod-2" gives -2 and "mod". No sign, or a sign at position 0, returns 0 with modName
        /// unchanged; unparsable text after the sign returns 0 but still shortens modName.
        /// </summary>
        public static int GetModExtInt(ref string modName)
        {
            int position = modName.IndexOfAny(new char[] { '+', '-' });
            if (position <= 0)
            {
                return 0;
            }
            int result = 0;
            if (int.TryParse(modName.Substring(position + 1).Trim(), out result) && (modName[position] == '-'))
            {
                result = -result;
            }
            modName = modName.Substring(0, position).Trim();
            return result;
        }

        public static int GetTodayYYYYMMDD()
        {
            return GetDateYYYYMMDD(DateTime.Today);
        }

        /// <summary>
        /// Packs a date as year·10000 + month·100 + day, so packed values sort and compare like the
        /// dates themselves; TryGetStrDate turns them back into text.
        /// </summary>
        public static int GetDateYYYYMMDD(DateTime dt)
        {
            return (((dt.Year * 10000) + (dt.Month * 100)) + dt.Day);
        }

        /// <summary>
        /// Extension method: the enum value's [Description] text, or its name when the field
        /// carries none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            DescriptionAttribute[] customAttributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (customAttributes.Length <= 0)
            {
                return name;
            }
            return customAttributes[0].Description;
        }

        /// <summary>
        /// TryGetValue sets the out value to null on a miss, which is turned back into empty text,
        /// so an unknown symbol, or any symbol before QueryExchangeInfo has run, gives
        /// string.Empty.
        /// </summary>
        public static string GetExchangeID(string symbolName)
        {
            string ExchangeName = string.Empty;
            ExchangeMaps.TryGetValue(symbolName, out ExchangeName);
            if (ExchangeName == null)
            {
                ExchangeName = string.Empty;
            }
            return ExchangeName;
        }

        /// <summary>
        /// Screen rectangle of the taskbar window, found by its class name; if it cannot be found
        /// or measured, a 20-pixel strip along the bottom of the primary monitor is assumed.
        /// </summary>
        public static RECT TaskbarRect
        {
            get
            {
                Size primaryMonitorSize = SystemInformation.PrimaryMonitorSize;
                IntPtr hwnd = Tools.FindWindow("Shell_TrayWnd", null);
                RECT lpRect;
                if ((hwnd == IntPtr.Zero) || !Tools.GetWindowRect(hwnd, out lpRect))
                {
                    lpRect.Left = 0;
                    lpRect.Top = primaryMonitorSize.Height - 20;
                    lpRect.Right = primaryMonitorSize.Width;
                    lpRect.Bottom = primaryMonitorSize.Height;
                }
                return lpRect;
            }
        }

        /// <summary>
        /// Replaces the contents of mods with every value under HKCU\regKey, each read as its
        /// ToString text, then lets mods read its extra parameters from the same key. A missing key
        /// leaves mods untouched, and any exception is swallowed, which can leave mods partly
        /// loaded.
        /// </summary>
        public static void LoadRegistry(string regKey, IMods mods)
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKey);
                if (key != null)
                {
                    mods.Clear();
                    string result = string.Empty;
                    foreach (string valueName in key.GetValueNames())
                    {
                        if (GetRegistryKeyValue(key, valueName, ref result))
                        {
                            mods.Add(valueName, result);
                        }
                    }
                    mods.LoadModsParams(key);
                    key.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rewrites HKCU\regKey\subKey from scratch: the old subtree is deleted (errors ignored, as
        /// when it does not exist), a fresh key is created, and mods' persistent strings are
        /// written by index until GetPersistentString returns false, skipping pairs with a null
        /// name or value; SaveModsParams then adds its own values. Returns empty text on success
        /// and "Cannot save ..." with the reason otherwise.
        /// </summary>
        public static string SaveRegistry(string regKey, string subKey, IMods mods)
        {
            string errmsg;
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
                key = key.OpenSubKey(regKey, true);
                if (key != null)
                {
                    try
                    {
                        key.DeleteSubKeyTree(subKey);
                    }
                    catch
                    {
                    }
                    key.Close();
                }
                key = CreateSubKey(regKey + @"\" + subKey, out errmsg);
                if (key != null)
                {
                    int index = 0;
                    string strName = string.Empty;
                    string strValue = string.Empty;
                    while (mods.GetPersistentString(index++, ref strName, ref strValue))
                    {
                        if ((strName != null) && (strValue != null))
                        {
                            SetRegistryKeyValue(key, strName, strValue);
                        }
                    }
                    mods.SaveModsParams(key);
                    key.Close();
                    return string.Empty;
                }
            }
            catch (Exception exception)
            {
                errmsg = exception.Message;
            }
            return string.Format("Cannot save {0}: {1}", subKey, errmsg);
        }

        /// <summary>
        /// Lets the user pick a file and loads it into mods. The first line must equal modTitle,
        /// and each later line holding '=' after a non-empty name becomes mods.Add(name, value),
        /// split at the first '='. Each failure shows a message whose OK reopens the file dialog
        /// and whose Cancel gives up; true is returned only after a successful load.
        /// </summary>
        public static bool ImportMods(IMods mods, string modTitle)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                Title = string.Format("請選擇要匯入 [{0}] 的檔案", modTitle)
            };
            bool flag = false;
            string message = null;
            while (true)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    if (MessageBox.Show(message, string.Format("[{0}] 匯入失敗", modTitle), MessageBoxButtons.OKCancel) != DialogResult.OK)
                    {
                        break;
                    }
                    message = null;
                }
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    break;
                }
                try
                {
                    Stream stream = dialog.OpenFile();
                    int length = (int)stream.Length;
                    byte[] buffer = new byte[length];
                    stream.Read(buffer, 0, length);
                    stream.Dispose();
                    string s = Encoding.Default.GetString(buffer);
                    // Splitting on both '\n' and '\r' leaves empty strings between CRLF pairs;
                    // those are skipped below, so either line ending loads the same.
                    string[] lines = s.Split(new char[] { '\n', '\r' });
                    if (lines[0] != modTitle)
                    {
                        message = string.Format("匯入檔:\n\n{0}\n\n格式錯誤!", dialog.FileName);
                        continue;
                    }
                    // Cleared only after the title check, so a file in the wrong format leaves the
                    // existing entries in place.
                    mods.Clear();
                    for (int i = 1; i < lines.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(s = lines[i]))
                        {
                            int index = s.IndexOf('=');
                            if (index > 0)
                            {
                                mods.Add(s.Substring(0, index), s.Substring(index + 1));
                            }
                        }
                    }
                    flag = true;
                }
                catch (Exception exception)
                {
                    message = string.Format("匯入檔開啟失敗:\n\n{0}\n\n{1}", dialog.FileName, exception.Message);
                    continue;
                }
                break;
            }
            dialog.Dispose();
            return flag;
        }

        /// <summary>
        /// Writes modTitle, then a newline and name=value for each persistent string, encoded with
        /// Encoding.Default, which is the layout ImportMods reads back. A failure reports the file
        /// name and lets the user retry with OK.
        /// </summary>
        public static void ExportMods(IMods mods, string modTitle)
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = string.Format("請選擇要匯出 [{0}] 的檔案", modTitle),
                OverwritePrompt = true
            };
            string message = null;
            while (true)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    if (MessageBox.Show(message, string.Format("[{0}] 匯出失敗", modTitle), MessageBoxButtons.OKCancel) != DialogResult.OK)
                    {
                        break;
                    }
                    message = null;
                }
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    break;
                }
                try
                {
                    Stream stream = dialog.OpenFile();
                    string text = modTitle;
                    string strName = string.Empty;
                    string strValue = string.Empty;
                    int index = 0;
                    while (mods.GetPersistentString(index, ref strName, ref strValue))
                    {
                        text += string.Format("\n{0}={1}", strName, strValue);
                        index++;
                    }
                    byte[] buffer = Encoding.Default.GetBytes(text);
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Dispose();
                }
                catch (Exception exception)
                {
                    message = string.Format("匯出檔開啟失敗:\n\n{0}\n\n{1}", dialog.FileName, exception.Message);
                    continue;
                }
                break;
            }
            dialog.Dispose();
        }

        /// <summary>
        /// True for the open types; StockGn and StockCr count as entries only on Buy, and StockDb
        /// only on Sell.
        /// </summary>
        public static bool IsETypeEntry(OrderEType etype, OrderSide side)
        {
            switch (etype)
            {
                case OrderEType.Entry:
                case OrderEType.SpcOpen:
                case OrderEType.ArbOpen:
                case OrderEType.HdgOpen:
                    return true;

                case OrderEType.StockGn:
                case OrderEType.StockCr:
                    return (side == OrderSide.Buy);

                case OrderEType.StockDb:
                    return (side == OrderSide.Sell);
            }
            return false;
        }

        /// <summary>
        /// Mirror of IsETypeEntry: the close types are exits, StockGn and StockCr exit on Sell, and
        /// StockDb exits on Buy.
        /// </summary>
        public static bool IsETypeExit(OrderEType etype, OrderSide side)
        {
            switch (etype)
            {
                case OrderEType.Exit:
                case OrderEType.SpcCloseYesterday:
                case OrderEType.SpcCloseToday:
                case OrderEType.ArbCloseYesterday:
                case OrderEType.ArbCloseToday:
                case OrderEType.HdgCloseYesterday:
                case OrderEType.HdgCloseToday:
                    return true;

                case OrderEType.StockGn:
                case OrderEType.StockCr:
                    return (side == OrderSide.Sell);

                case OrderEType.StockDb:
                    return (side == OrderSide.Buy);
            }
            return false;
        }

        public static T Object2<T>(DataGridViewCell cell)
        {
            return Object2<T>(cell.Value);
        }

        /// <summary>
        /// Casts value to T, returning default(T) for null and for a value of another type instead
        /// of throwing; unboxing needs the exact type, so a boxed int requested as long also gives
        /// 0.
        /// </summary>
        public static T Object2<T>(object value)
        {
            try
            {
                if (value != null)
                {
                    return (T)value;
                }
            }
            catch
            {
            }
            return default(T);
        }

        public static string Object2String(DataGridViewCell cell)
        {
            return Object2String(cell.Value);
        }

        /// <summary>
        /// Null becomes empty text, which the cell helpers treat as an empty cell.
        /// </summary>
        public static string Object2String(object value)
        {
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The first of "TX1", "TX2" or "TX4" found in the symbol gives 1, 2 or 4, "TX5" gives 5,
        /// and anything else 3; the order of the tests decides when a symbol contains more than
        /// one.
        /// </summary>
        public static int OptionMaturityWeek(string strSymbol)
        {
            int num = 3;
            if (strSymbol.Contains("TX1"))
            {
                return 1;
            }
            if (strSymbol.Contains("TX2"))
            {
                return 2;
            }
            if (strSymbol.Contains("TX4"))
            {
                return 4;
            }
            if (strSymbol.Contains("TX5"))
            {
                num = 5;
            }
            return num;
        }

        /// <summary>
        /// Counts days to a maturity on the Wednesday iMaturityWeek - 1 weeks after the first
        /// Wednesday of iYYYY/iMM, so week 1 is that first Wednesday. Years before 2012, months
        /// outside 1–12 and weeks outside 0–5 return 0, and a result of zero or below is also
        /// returned as 0.
        /// </summary>
        public static int OptionOverMaturityDay(int iYYYY, int iMM, int iMaturityWeek)
        {
            int num = 0;
            DateTime now = DateTime.Now;
            DateTime today = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            if ((((iYYYY < 2012) || (iMM < 1)) || (iMM > 12)) || ((iMaturityWeek < 0) || 
            (iMaturityWeek > 5)))
            {
                return 0;
            }
            DateTime firstWednesday = new DateTime(iYYYY, iMM, 1, 0, 0, 0);
            while (firstWednesday.DayOfWeek != DayOfWeek.Wednesday)
            {
                firstWednesday = firstWednesday.AddDays(1.0);
            }
            DateTime maturity = firstWednesday.AddDays(7 * (iMaturityWeek - 1));
            // weekStart is the Monday of the current week (Sunday has DayOfWeek 0, so it maps to
            // the following Monday) and weekEnd the Sunday after it.
            DateTime weekStart = today.AddDays(1 - Convert.ToInt32(today.DayOfWeek.ToString("d")));
            DateTime weekEnd = weekStart.AddDays(6.0);
            if (maturity > weekEnd)
            {
                // A maturity past this week counts weekdays: those left this week after today,
                // five per whole week beyond, and the leftover days. Example with today a Monday
                // and maturity the following Wednesday: 6 - 2 = 4 days this week, 3 days after, so
                // 7.
                int daysThisWeek = (int)(weekEnd - today).TotalDays - 2;
                int daysAfter = (int)(maturity - weekEnd).TotalDays;
                num = (daysThisWeek + ((daysAfter / 7) * 5)) + (daysAfter % 7);
            }
            else
            {
                // Within the current week the plain calendar-day difference is used.
                num = (int)(maturity - today).TotalDays;
            }
            DateTime current = DateTime.Now;
            DateTime closeTime = new DateTime(current.Year, current.Month, current.Day, 13, 45, 0);
            TimeSpan span = closeTime - current;
            // Before 13:45 today still counts, so one day is added.
            if (span.Ticks > 0L)
            {
                num++;
            }
            if (num > 0)
            {
                return num;
            }
            return 0;
        }

        public static double OptionOverMaturityDayRate(int iYYYY, int iMM, int iMaturityWeek)
        {
            // The day count from OptionOverMaturityDay divided by 245.0.
            return OptionOverMaturityDay(iYYYY, iMM, iMaturityWeek) / 245.0;
        }

        /// <summary>
        /// Rewrites a TXOW. or MXFW. prefix to the contract for the current week of the month.
        /// Walking from the 1st to today, week starts at 1 and goes up on each day after a
        /// Wednesday, wrapping to 1 once it reaches 5 with fewer than 6 days left in the month. In
        /// a month starting on a Wednesday, week becomes 2 on the 2nd and 3 on the 9th, and is
        /// still 3 on the 15th, the third Wednesday.
        /// </summary>
        public static void GetWeekOptionWednesdayThisWeek(ref string strSymbolKey)
        {
            DateTime now = DateTime.Now;
            DateTime day = new DateTime(now.Year, now.Month, 1, 0, 0, 0);
            DateTime lastDay = day.AddMonths(1).AddDays(-1.0);
            int week = 1;
            bool passedWednesday = false;
            while (true)
            {
                if (passedWednesday)
                {
                    week++;
                    passedWednesday = false;
                    if (week >= 5)
                    {
                        TimeSpan remaining = lastDay - day;
                        if (remaining.TotalDays < 6.0)
                        {
                            week = 1;
                        }
                    }
                }
                if (day.DayOfWeek == DayOfWeek.Wednesday)
                {
                    passedWednesday = true;
                }
                if (day.Day == now.Day)
                {
                    break;
                }
                day = day.AddDays(1.0);
            }
            // Week 3 maps to the monthly TXO./MXF. prefix and any other week n to TXn./MXn.; the
            // key must have at least five characters for Substring.
            if (week == 3)
            {
                // Only the TXOW. prefix is tested; any other key takes the MXFW. path, where
                // Replace leaves it unchanged if that text is absent.
                if (string.Compare(strSymbolKey.Substring(0, 5), "TXOW.") == 0)
                {
                    strSymbolKey = strSymbolKey.Replace("TXOW.", "TXO.");
                    return;
                }
                strSymbolKey = strSymbolKey.Replace("MXFW.", "MXF.");
                return;
            }
            if (string.Compare(strSymbolKey.Substring(0, 5), "TXOW.") == 0)
            {
                strSymbolKey = strSymbolKey.Replace("TXOW.", string.Format("TX{0}.", week));
                return;
            }
            strSymbolKey = strSymbolKey.Replace("MXFW.", string.Format("MX{0}.", week));
        }

        /// <summary>
        /// Next-week counterpart for TXON./MXFN.: week goes up on each Wednesday itself, so from a
        /// Wednesday onward it already names the following week, and the wrap to 1 needs fewer than
        /// 7 days left.
        /// </summary>
        public static void GetWeekOptionWednesdayNextWeek(ref string strSymbolKey)
        {
            DateTime now = DateTime.Now;
            DateTime day = new DateTime(now.Year, now.Month, 1, 0, 0, 0);
            DateTime lastDay = day.AddMonths(1).AddDays(-1.0);
            int week = 1;
            while (true)
            {
                if (day.DayOfWeek == DayOfWeek.Wednesday)
                {
                    week++;
                    if (week >= 5)
                    {
                        TimeSpan remaining = lastDay - day;
                        if (remaining.TotalDays < 7.0)
                        {
                            week = 1;
                        }
                    }
                }
                if (day.Day == now.Day)
                {
                    break;
                }
                day = day.AddDays(1.0);
            }
            if (week == 3)
            {
                if (string.Compare(strSymbolKey.Substring(0, 5), "TXON.") == 0)
                {
                    strSymbolKey = strSymbolKey.Replace("TXON.", "TXO.");
                    return;
                }
                strSymbolKey = strSymbolKey.Replace("MXFN.", "MXF.");
                return;
            }
            if (string.Compare(strSymbolKey.Substring(0, 5), "TXON.") == 0)
            {
                strSymbolKey = strSymbolKey.Replace("TXON.", string.Format("TX{0}.", week));
                return;
            }
            strSymbolKey = strSymbolKey.Replace("MXFN.", string.Format("MX{0}.", week));
        }

        /// <summary>
        /// Dispatches on the first five characters: TXOW./MXFW. go to the this-week rewrite and
        /// TXON./MXFN. to the next-week one, returning true; keys shorter than five characters or
        /// with other prefixes return false untouched.
        /// </summary>
        public static bool ParseWeekOptionContract(ref string strSymbolKey)
        {
            if (strSymbolKey.Length < 5)
            {
                return false;
            }
            string prefix = strSymbolKey.Substring(0, 5);
            if ((string.Compare(prefix, "TXOW.") == 0) || (string.Compare(prefix, "MXFW.") == 0))
            {
                GetWeekOptionWednesdayThisWeek(ref strSymbolKey);
                return true;
            }
            if ((string.Compare(prefix, "TXON.") == 0) || (string.Compare(prefix, "MXFN.") == 0))
            {
                GetWeekOptionWednesdayNextWeek(ref strSymbolKey);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a compact symbol from the BrokerSymbol parse: SymbolID, the RFSymbolMonth name
        /// for the delivery month, and the two-digit delivery year. When the year or month part is
        /// zero, the text before the first '.' is returned instead, and a symbol with no '.' then
        /// makes Substring throw.
        /// </summary>
        public static string ParseRFSymbol(string symbol)
        {
            BrokerSymbol brokerSymbol = new BrokerSymbol(symbol);
            int year = (brokerSymbol.DeliveryYYYYMM1 / 100) % 100;
            int month = brokerSymbol.DeliveryYYYYMM1 % 100;
            if ((year == 0) || (month == 0))
            {
                return symbol.Substring(0, symbol.IndexOf('.'));
            }
            return string.Format("{0}{1}{2:D2}", brokerSymbol.SymbolID, Enum.GetName(typeof(RFSymbolMonth), month).ToString(), year);
        }

        /// <summary>
        /// Loads ExchangeMaps from FileName in the application's startup folder: each line is split
        /// on splitChar, field 0 being the exchange ID and field 1 the symbol, and lines with fewer
        /// than two fields are skipped. Reading stops at the end of the file or at the first empty
        /// line, and a missing file or any error keeps whatever was loaded so far.
        /// </summary>
        public static void QueryExchangeInfo(string FileName, char splitChar)
        {
            try
            {
                string path = Application.StartupPath + @"\" + FileName;
                if (File.Exists(path))
                {
                    StreamReader reader = new StreamReader(path);
                    string line = reader.ReadLine();
                    while (!string.IsNullOrEmpty(line))
                    {
                        string[] fields = line.Split(new char[] { splitChar });
                        if (fields.Length >= 2)
                        {
                            if (ExchangeMaps.ContainsKey(fields[1]))
                            {
                                ExchangeMaps.Remove(fields[1]);
                            }
                            ExchangeMaps.Add(fields[1], fields[0]);
                        }
                        line = reader.ReadLine();
                    }
                    reader.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Captures the bounding rectangle of all screens into one bitmap and saves it as fileName
        /// in path, falling back to a fixed folder when path is empty and creating the folder when
        /// needed; any failure returns false.
        /// </summary>
        public static bool ScreenCapture(string path, string fileName)
        {
            bool flag;
            try
            {
                Rectangle bounds = Rectangle.Empty;
                Screen[] allScreens = Screen.AllScreens;
                foreach (Screen screen in allScreens)
                {
                    bounds = Rectangle.Union(bounds, screen.Bounds);
                }
                Bitmap image = new Bitmap(bounds.Width, bounds.Height);
                Graphics graphics = Graphics.FromImage(image);
                graphics.CopyFromScreen(new Point(bounds.X, bounds.Y), new Point(0, 0), new Size(bounds.Width, bounds.Height));
                IntPtr hdc = graphics.GetHdc();
                graphics.ReleaseHdc(hdc);
                if (string.IsNullOrEmpty(path))
                {
                    path = @"c:\Temp\";
                }
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                image.Save(Path.Combine(path, fileName));
                flag = true;
            }
            catch
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Re-parses the cell's text into T with T's TypeConverter and stores the typed value back
        /// in the cell. On a conversion failure isErrNull clears the cell and returns false;
        /// otherwise the cell gets default(T) and true is returned. With T = int, text "12" stores
        /// 12 and text "x" stores null or 0.
        /// </summary>
        public static bool SetCellValue<T>(DataGridView dgv, DataGridViewCellEventArgs e, bool isErrNull)
        {
            T objPlaceHolder;
            DataGridViewCell cell = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex];
            try
            {
                objPlaceHolder = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(Object2String(cell));
            }
            catch
            {
                if (isErrNull)
                {
                    cell.Value = null;
                    return false;
                }
                objPlaceHolder = default(T);
            }
            cell.Value = objPlaceHolder;
            return true;
        }

        /// <summary>
        /// Numbers are written with ToString in the current culture, which is how GetIniKeyValue
        /// parses doubles back.
        /// </summary>
        public static bool SetIniKeyValue(string strSection, string strkey, int iValue, string strFilePath)
        {
            return SetIniKeyValue(strSection, strkey, iValue.ToString(), strFilePath);
        }

        public static bool SetIniKeyValue(string strSection, string strkey, double dValue, string strFilePath)
        {
            return SetIniKeyValue(strSection, strkey, dValue.ToString(), strFilePath);
        }

        public static bool SetIniKeyValue(string strSection, string strkey, string strValue, string strFilePath)
        {
            // True when the API reports success with a non-zero return.
            return WritePrivateProfileString(strSection, strkey, strValue, strFilePath) > 0L;
        }

        public static bool GetRegistryKeyEncryptString(Microsoft.Win32.RegistryKey rk, string name, ref string result)
        {
            return GetRegistryKeyEncryptString(rk, name, DefaultEncKey_, ref result);
        }

        /// <summary>
        /// Returns false, leaving result alone, when the value is missing; otherwise the value must
        /// be REG_BINARY bytes written by Encrypt with the same key.
        /// </summary>
        public static bool GetRegistryKeyEncryptString(Microsoft.Win32.RegistryKey rk, string name, string key, ref string result)
        {
            object value = rk.GetValue(name);
            if (value == null)
            {
                return false;
            }
            result = DecryptToString((byte[])value, key);
            return true;
        }

        /// <summary>
        /// Any value kind is read through its text, so a DWORD from SetRegistryKeyValue(int) and a
        /// numeric string both parse; unparsable text returns false with result set to 0.
        /// </summary>
        public static bool GetRegistryKeyValue(Microsoft.Win32.RegistryKey rk, string name, ref int result)
        {
            string text = string.Empty;
            if (!GetRegistryKeyValue(rk, name, ref text))
            {
                return false;
            }
            return int.TryParse(text, out result);
        }

        /// <summary>
        /// True only when the text starts with '1', which matches the DWORD 1 that
        /// SetRegistryKeyValue(bool) writes; a stored string "True" reads as false.
        /// </summary>
        public static bool GetRegistryKeyValue(Microsoft.Win32.RegistryKey rk, string name, ref bool result)
        {
            string s = string.Empty;
            if (!GetRegistryKeyValue(rk, name, ref s))
            {
                return false;
            }
            result = !string.IsNullOrEmpty(s) && (s[0] == '1');
            return true;
        }

        public static bool GetRegistryKeyValue(Microsoft.Win32.RegistryKey rk, string name, ref string result)
        {
            object value = rk.GetValue(name);
            if (value == null)
            {
                return false;
            }
            result = value.ToString();
            return true;
        }

        public static void SetRegistryKeyValue(Microsoft.Win32.RegistryKey rk, string name, string value)
        {
            rk.SetValue(name, value, Microsoft.Win32.RegistryValueKind.String);
        }

        public static void SetRegistryKeyValue(Microsoft.Win32.RegistryKey rk, string name, int value)
        {
            rk.SetValue(name, value, Microsoft.Win32.RegistryValueKind.DWord);
        }

        public static void SetRegistryKeyValue(Microsoft.Win32.RegistryKey rk, string name, bool value)
        {
            rk.SetValue(name, value ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
        }

        public static void SetRegistryKeyEncryptString(Microsoft.Win32.RegistryKey rk, string name, string value)
        {
            rk.SetValue(name, Encrypt(value, DefaultEncKey_), Microsoft.Win32.RegistryValueKind.Binary);
        }

        /// <summary>
        /// Deserializes XML bytes into TObj; DTDs are refused and no resolver is set, so reading
        /// never fetches an external resource or expands DTD entities. Any failure, including null
        /// or malformed input, returns default(TObj).
        /// </summary>
        public static TObj DeSerializeImpl<TObj>(byte[] Stream)
        {
            try
            {
                XmlTextReader reader = new XmlTextReader(new MemoryStream(Stream));
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                return (TObj)new XmlSerializer(typeof(TObj)).Deserialize(reader);
            }
            catch
            {
                return default(TObj);
            }
        }

        /// <summary>
        /// Serializes Val with XmlSerializer into UTF-16 XML bytes, so TObj needs a public
        /// parameterless constructor; null returns null.
        /// </summary>
        public static byte[] SerializeImpl<TObj>(TObj Val)
        {
            if (Val != null)
            {
                MemoryStream stream = new MemoryStream();
                XmlTextWriter writer = new XmlTextWriter(stream, Encoding.Unicode);
                new XmlSerializer(typeof(TObj)).Serialize(writer, Val);
                // The writer buffers output, so it must be flushed before ToArray reads the
                // stream.
                writer.Flush();
                return stream.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Places fm next to the taskbar the first time it is shown (while hidden), then brings it
        /// to the front on every call. A rectangle at the top-left corner that is wider than tall
        /// is a top bar (form below it at the right), taller than wide a left bar (form to its
        /// right at the bottom); Left ≤ 0 alone is a bottom bar (form above it at the right);
        /// anything else a right bar (form to its left at the bottom).
        /// </summary>
        public static void ShowPopupForm(Form fm)
        {
            if (!fm.Visible)
            {
                fm.StartPosition = FormStartPosition.Manual;
                RECT taskBarControlRect = TaskbarRect;
                if ((taskBarControlRect.Left <= 0) && (taskBarControlRect.Top <= 0))
                {
                    if (taskBarControlRect.Right >= taskBarControlRect.Bottom)
                    {
                        fm.Location = new Point(taskBarControlRect.Right - fm.Width, taskBarControlRect.Bottom);
                    }
                    else
                    {
                        fm.Location = new Point(taskBarControlRect.Right, taskBarControlRect.Bottom - fm.Height);
                    }
                }
                else if (taskBarControlRect.Left <= 0)
                {
                    fm.Location = new Point(taskBarControlRect.Right - fm.Width, taskBarControlRect.Top - fm.Height);
                }
                else
                {
                    fm.Location = new Point(taskBarControlRect.Left - fm.Width, taskBarControlRect.Bottom - fm.Height);
                }
                fm.Visible = true;
            }
            fm.BringToFront();
        }

        /// <summary>
        /// Splits orig into fields whose widths in lens count display units, a char above U+0080
        /// taking two; each field is trimmed and a short string yields empty trailing fields.
        /// Example: "中AB" with lens {2, 1} gives "中" and "A". A wide char is still taken when only
        /// one unit is left, so that field runs one unit over and the next starts after it.
        /// </summary>
        public static string[] StringSplit(string orig, int[] lens)
        {
            string[] parts = new string[lens.Length];
            int position = 0;
            int partIndex = 0;
            foreach (int len in lens)
            {
                string str = string.Empty;
                for (int i = 0; i < len; i++)
                {
                    if (position >= orig.Length)
                    {
                        break;
                    }
                    char ch = orig[position++];
                    str = str + ch;
                    if (ch > '\x0080')
                    {
                        i++;
                    }
                }
                parts[partIndex++] = str.Trim();
            }
            return parts;
        }

        /// <summary>
        /// Parses a time into hhmmss as an int, or -1. Colon forms read h:m or h:m:s; a plain
        /// number longer than four characters is hhmmss, a shorter one mmss when isSecNeeded, else
        /// hhmm. Examples: "930" without seconds gives 93000, "93015" gives 93015, and "9:5" gives
        /// 90500.
        /// </summary>
        public static int TryParseTime(string value, bool isSecNeeded)
        {
            value = value.Trim();
            string[] fields = value.Split(new char[] { ':' });
            int hour;
            int minute;
            int second;
            if (fields.Length <= 1)
            {
                int number;
                if (!int.TryParse(value, out number))
                {
                    return -1;
                }
                if (value.Length > 4)
                {
                    hour = number / 10000;
                    minute = (number / 100) % 100;
                    second = number % 100;
                }
                else if (isSecNeeded)
                {
                    hour = 0;
                    minute = number / 100;
                    second = number % 100;
                }
                else
                {
                    hour = number / 100;
                    minute = number % 100;
                    second = 0;
                }
            }
            else
            {
                if (!int.TryParse(fields[0], out hour))
                {
                    return -1;
                }
                if (!int.TryParse(fields[1], out minute))
                {
                    return -1;
                }
                if (fields.Length >= 3)
                {
                    if (!int.TryParse(fields[2], out second))
                    {
                        return -1;
                    }
                }
                else
                {
                    second = 0;
                }
            }
            // Hours must be 0–23 and minutes and seconds 0–59, whichever form supplied them.
            if ((hour < 0) || (hour >= 24))
            {
                return -1;
            }
            if ((minute < 0) || (minute >= 60))
            {
                return -1;
            }
            if ((second < 0) || (second >= 60))
            {
                return -1;
            }
            return (hour * 10000) + (minute * 100) + second;
        }

        /// <summary>
        /// Parses digit groups with any non-digit separators into a packed integer: yyyyMMdd when
        /// isDayNeeded, else yyyyMM. Null or blank gives 0 and anything invalid -1. Each group is
        /// appended as two more decimal places, so groups after the first must have at most two
        /// digits, and a first group below 100 gets 2000 added.
        /// </summary>
        public static int TryParseDate(string value, bool isDayNeeded)
        {
            if (value == null)
            {
                return 0;
            }
            value = value.Trim();
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            int packed = 0;
            int parts = 0;
            int number = 0;
            int length = value.Length;
            int position = 0;
            char c;
            while (position < length)
            {
                c = value[position++];
                if (char.IsDigit(c))
                {
                    number = (number * 10) + (c - '0');
                    // The last character of the string also closes the group, so the loop
                    // continues only while characters remain.
                    if (position < length)
                    {
                        continue;
                    }
                }
                if ((parts == 0) && (number < 100))
                {
                    number += 2000;
                }
                packed = (packed * 100) + number;
                parts++;
                number = 0;
                while (position < length)
                {
                    if (char.IsDigit(value[position]))
                    {
                        break;
                    }
                    position++;
                }
            }
            if(packed <= 0)
            {
                return -1;
            }
            // Packed values below 9999 are accepted only when no day is needed, with 200000 added.
            if(packed < 9999)
            {
                if(!isDayNeeded)
                {
                    return 200000 + packed;
                }
                return -1;
            }
            if (isDayNeeded)
            {
                int year = packed / 10000;
                // A two-digit year still present here gets the 2000 offset applied to both the
                // packed value and the year.
                if (year < 100)
                {
                    packed += 20000000;
                    year += 2000;
                }
                try
                {
                    // Constructing a DateTime checks the day against the month and leap years; an
                    // invalid combination throws and gives -1.
                    new DateTime(year, (packed / 100) % 100, packed % 100);
                }
                catch
                {
                    return -1;
                }
                return packed;
            }
            // Without a day, the last two digits must be a month from 1 to 12.
            int month = packed % 100;
            if ((month <= 0) || (month > 12))
            {
                return -1;
            }
            if (packed <= 9999)
            {
                return 200000 + packed;
            }
            return packed;
        }

        /// <summary>
        /// Formats a packed yyyyMMdd as yyyy/MM/dd with zero padding and no validation, so 0 gives
        /// 0000/00/00.
        /// </summary>
        public static string TryGetStrDate(int yyyyMMdd)
        {
            int year = yyyyMMdd / 10000;
            int month = (yyyyMMdd % 10000) / 100;
            int day = yyyyMMdd % 100;
            return string.Format("{0:0000}/{1:00}/{2:00}", year, month, day);
        }
    }
}
