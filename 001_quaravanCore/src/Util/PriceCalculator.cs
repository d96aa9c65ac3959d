/*
 * Computes integer job prices from several price sources: per-format prices on a direct queue, a
 * flat print/copy/scan price table, and per-user or per-device price sets chosen in GetPrices.
 * Each job overload unpacks an IJob and forwards to an overload that takes raw counts. When split
 * black/color page counts are positive, they override the single page count and color flag, and
 * each split page is charged at its own rate. Missing price data is logged and priced as 0 rather
 * than raising an error.
 */
using System;
using quaravan.Core.DB;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.Log;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox.Misc;
using quaravan.Core.App;

namespace quaravan.Core.Util
{
    /// <summary>
    /// Stateless: no fields, so every result depends only on the arguments and the shared
    /// Installation and Config settings.
    /// </summary>
    public sealed class PriceCalculator
    {
        public int GetDirectPrintPrice(IQueue queue, IJob job)
        {
            return GetDirectPrintPrice(queue, job.Pages, job.PagesBw, job.PagesColor, job.Copies, job.Color, job.Duplex, job.Format);
        }

        /// <summary>
        /// The result is the per-page rate times the page count, times copies, where copies below 1
        /// count as 1. Split counts use simplex or duplex rates per page, e.g. duplex with
        /// ColorDuplex=10, BlackDuplex=4, pagesColor=2, pagesBw=3 and copies=2 gives (20+12)*2=64.
        /// </summary>
        public int GetDirectPrintPrice(IQueue queue, int pages, int pagesBw, int pagesColor, int copies, bool color, bool duplex, PaperFormat format)
        {
            // A black-and-white printer forces black rates, but only on the single-count path
            // below; split counts still charge their color pages at color rates.
            if (queue.DirectOrNull != null && queue.DirectOrNull.BwPrinter)
            {
                color = false;
            }

            if (queue.DirectOrNull != null)
            {
                IDirectQueuePrice price = null;
                // If the queue has no price for the requested format, the A4 price is used. If
                // neither exists, price stays null and the method falls through to the error log.
                if (queue.DirectOrNull.Prices.ContainsKey(format))
                    price = queue.DirectOrNull.Prices[format];
                else if (queue.DirectOrNull.Prices.ContainsKey(PaperFormat.A4))
                    price = queue.DirectOrNull.Prices[PaperFormat.A4];


                if (price != null)
                {
                    int rate = 0;
                    // When split counts are present, pages and the color flag are ignored.
                    if (pagesBw > 0 || pagesColor > 0)
                    {
                        if (duplex)
                        {
                            rate = (price.ColorDuplex * pagesColor) + (price.BlackDuplex * pagesBw);
                        }
                        else
                        {
                            rate = (price.ColorSimplex * pagesColor) + (price.BlackSimplex * pagesBw);
                        }
                        return rate * (copies < 1 ? 1 : copies);
                    }
                    else
                    {
                        // Exactly one of these four conditions holds, so rate is always set from
                        // the price entry.
                        if (color && duplex)
                        {
                            rate = price.ColorDuplex;
                        }
                        if (color && !duplex)
                        {
                            rate = price.ColorSimplex;
                        }
                        if (!color && duplex)
                        {
                            rate = price.BlackDuplex;
                        }
                        if (!color && !duplex)
                        {
                            rate = price.BlackSimplex;
                        }

                        return rate * pages * (copies < 1 ? 1 : copies);
                    }
                }
            }

            // Reached when the queue has no direct settings or has neither the requested format
            // nor an A4 price; returning 0 makes the job free rather than blocking it.
            Logger.General("GetDirectPrintPrice").Error(null, $"Can't find price for queue={queue.Name} color={color} duplex={duplex} format={format}");
            return 0;
        }

        public int GetPrintPriceTallezo(IPriceTable priceTable, IJob job)
        {
            return GetPrintPriceTallezo(priceTable, job.Pages, job.PagesBw, job.PagesColor, job.Copies, job.Color, job.Format);
        }

        /// <summary>
        /// A3 uses the A3 table entries; every other format, including larger or smaller ones, is
        /// charged at A4 rates. Copies below 1 count as 1.
        /// </summary>
        public int GetPrintPriceTallezo(IPriceTable priceTable, int pages, int pagesBw, int pagesColor, int copies, bool color, PaperFormat format)
        {
            int singlePrice = 0;
            if (pagesBw > 0 || pagesColor > 0)
            {
                if (format == PaperFormat.A3)
                {
                    singlePrice = priceTable.PrintA3Color * pagesColor + priceTable.PrintA3 * pagesBw;
                }
                else
                {
                    singlePrice = priceTable.PrintA4Color * pagesColor + priceTable.PrintA4 * pagesBw;
                }
                return singlePrice * (copies < 1 ? 1 : copies);
            }
            else
            {
                if (format == PaperFormat.A3)
                {
                    if (color)
                    {
                        singlePrice = priceTable.PrintA3Color;
                    }
                    else
                    {
                        singlePrice = priceTable.PrintA3;
                    }
                }
                else if (color)
                {
                    singlePrice = priceTable.PrintA4Color;
                }
                else
                {
                    singlePrice = priceTable.PrintA4;
                }
                return singlePrice * pages * (copies < 1 ? 1 : copies);
            }
        }

        /// <summary>
        /// Same format and color rule as printing, but with copy prices and no split page counts,
        /// e.g. A3 color with CopyA3Color=30, pages=2, copies=0 gives 30*2*1=60.
        /// </summary>
        public int GetCopyPriceTallezo(IPriceTable priceTable, int pages, int copies, bool color, PaperFormat format)
        {
            int singlePrice = 0;
            if (format == PaperFormat.A3)
            {
                if (color)
                {
                    singlePrice = priceTable.CopyA3Color;
                }
                else
                {
                    singlePrice = priceTable.CopyA3;
                }
            }
            else if (color)
            {
                singlePrice = priceTable.CopyA4Color;
            }
            else
            {
                singlePrice = priceTable.CopyA4;
            }
            return singlePrice * pages * (copies < 1 ? 1 : copies);
        }

        /// <summary>
        /// Flat per-page scan charge with no format, color or copy handling.
        /// </summary>
        public int GetScan4MailPriceTallezo(IPriceTable priceTable, int pages)
        {
            return priceTable.Scan4Mail * pages;
        }

        public int GetScan4NetPriceTallezo(IPriceTable priceTable, int pages)
        {
            return priceTable.Scan4Net * pages;
        }

        /// <summary>
        /// Sums device counter values times the matching table price, e.g. PRINT_A4=10 at PrintA4=5
        /// plus COPY_A3=2 at CopyA3=12 gives 74. Counters of zero or below are skipped, so they
        /// never reduce the total. Counts are taken as already final, with no copies factor.
        /// </summary>
        public int GetPriceForSnmpAccountingTalleZo(IPriceTable priceTable, CounterResult result)
        {
            if (priceTable != null)
            {
                int total = 0;

                if (result.PRINT_A4 > 0)
                {
                    total += result.PRINT_A4 * priceTable.PrintA4;
                }
                if (result.PRINT_A4_COLOR > 0)
                {
                    total += result.PRINT_A4_COLOR * priceTable.PrintA4Color;
                }
                if (result.PRINT_A3 > 0)
                {
                    total += result.PRINT_A3 * priceTable.PrintA3;
                }
                if (result.PRINT_A3_COLOR > 0)
                {
                    total += result.PRINT_A3_COLOR * priceTable.PrintA3Color;
                }
                if (result.COPY_A4 > 0)
                {
                    total += result.COPY_A4 * priceTable.CopyA4;
                }
                if (result.COPY_A4_COLOR > 0)
                {
                    total += result.COPY_A4_COLOR * priceTable.CopyA4Color;
                }
                if (result.COPY_A3 > 0)
                {
                    total += result.COPY_A3 * priceTable.CopyA3;
                }
                if (result.COPY_A3_COLOR > 0)
                {
                    total += result.COPY_A3_COLOR * priceTable.CopyA3Color;
                }

                return total;
            }
            else
            {
                // A null table is logged and priced as 0.
                Logger.General("GetPriceForSnmpAccountingTalleZo").Error(null, "Can't find price ");
                return 0;
            }
        }

        /// <summary>
        /// Uses the same format-then-A4 price lookup as GetDirectPrintPrice, but the page counts
        /// are charged as given: there is no copies factor and no black-only override for the
        /// queue.
        /// </summary>
        public int GetDirectPrintPriceForSnmpAccounting(IQueue queue, int bwPages, int colorPages, bool duplex, PaperFormat format)
        {
            if (queue.DirectOrNull != null)
            {
                IDirectQueuePrice price = null;
                if (queue.DirectOrNull.Prices.ContainsKey(format))
                    price = queue.DirectOrNull.Prices[format];
                else if (queue.DirectOrNull.Prices.ContainsKey(PaperFormat.A4))
                    price = queue.DirectOrNull.Prices[PaperFormat.A4];

                if (price != null)
                {
                    int total = 0;

                    if (duplex)
                    {
                        total += bwPages * price.BlackDuplex;
                        total += colorPages * price.ColorDuplex;
                    }
                    else
                    {
                        total += bwPages * price.BlackSimplex;
                        total += colorPages * price.ColorSimplex;
                    }

                    return total;
                }
            }

            Logger.General("GetDirectPrintPriceForSnmpAccounting").Error(null, $"Can't find price for queue={queue.Name}");
            return 0;
        }


        /// <summary>
        /// Holds one rate per output kind in a small and a large size, plus two scan rates. Unset
        /// values stay 0.
        /// </summary>
        public sealed class Prices
        {
            public int BlackLarge { get; set; }
            public int BlackSmall { get; set; }
            public int TwinColorLarge { get; set; }
            public int TwinColorSmall { get; set; }
            public int FullColorLarge { get; set; }
            public int FullColorSmall { get; set; }
            public int ErasableBlueSmall { get; set; }
            public int ErasableBlueLarge { get; set; }
            public int ScanColor { get; set; }
            public int ScanBlack { get; set; }
        }


        /// <summary>
        /// Returns an all-zero set unless Installation.ProVersion is set. When it is set, the
        /// user's balance prices take precedence over the device's prices. With neither available,
        /// the zero set is returned after logging, so CalcPrice then prices everything at 0.
        /// </summary>
        public PriceCalculator.Prices GetPrices(IUser user, IDevice device)
        {
            PriceCalculator.Prices ret = new Prices();

            if (Installation.ProVersion)
            {
                if (user.Balance.UseEbxPrices)
                {
                    ret.BlackLarge = user.Balance.Prices.BlackLarge;
                    ret.BlackSmall = user.Balance.Prices.BlackSmall;
                    ret.TwinColorLarge = user.Balance.Prices.TwinColorLarge;
                    ret.TwinColorSmall = user.Balance.Prices.TwinColorSmall;
                    ret.FullColorLarge = user.Balance.Prices.FullColorLarge;
                    ret.FullColorSmall = user.Balance.Prices.FullColorSmall;
                    ret.ErasableBlueLarge = user.Balance.Prices.ErasableBlueLarge;
                    ret.ErasableBlueSmall = user.Balance.Prices.ErasableBlueSmall;
                    ret.ScanColor = user.Balance.Prices.ScanColor;
                    ret.ScanBlack = user.Balance.Prices.ScanBlack;
                }
                else if (device != null)
                {
                    ret.BlackLarge = device.Prices.BlackLarge;
                    ret.BlackSmall = device.Prices.BlackSmall;
                    ret.TwinColorLarge = device.Prices.TwinColorLarge;
                    ret.TwinColorSmall = device.Prices.TwinColorSmall;
                    ret.FullColorLarge = device.Prices.FullColorLarge;
                    ret.FullColorSmall = device.Prices.FullColorSmall;
                    ret.ErasableBlueLarge = device.Prices.ErasableBlueLarge;
                    ret.ErasableBlueSmall = device.Prices.ErasableBlueSmall;
                    ret.ScanColor = device.Prices.ScanColor;
                    ret.ScanBlack = device.Prices.ScanBlack;
                }
                else
                {
                    Logger.General("GetPrices").Error(null, $"Can't find prices for user '{user.Name}'");
                }
            }

            return ret;
        }


        public int CalcPrice(IUser user, IDevice device, IJob job)
        {
            return CalcPrice(user, device, job.Format.ToString(), job.RenderMode, job.Color, job.Pages, job.PagesBw, job.PagesColor, job.Copies);
        }

        /// <summary>
        /// The string format is parsed with A4 passed as the fallback, and Config.EbxLargeFormats
        /// decides whether the Large or the Small rates apply.
        /// </summary>
        public int CalcPrice(IUser user, IDevice device, string strFormat, string renderMode, bool color, int pages, int pagesBw, int pagesColor, int copies)
        {
            Prices p = GetPrices(user, device);

            PaperFormat format = strFormat.Parse<PaperFormat>(PaperFormat.A4);

            bool largeFormat = Config.EbxLargeFormats.Contains(format);

            // Split counts use only the black and full-color rates; the render mode, including
            // twin color, plays no part here.
            if (pagesBw > 0 || pagesColor > 0)
            {
                int baseprice = 0;
                if (largeFormat)
                {
                    baseprice = (p.BlackLarge * pagesBw) + (p.FullColorLarge * pagesColor);
                }
                else
                {
                    baseprice = (p.BlackSmall * pagesBw) + (p.FullColorSmall * pagesColor);
                }
                return baseprice * (copies < 1 ? 1 : copies);
            }
            else
            {
                // Copies are folded into pages up front, so every branch below just multiplies by
                // the rate, e.g. TWINCOLOR, small format, TwinColorSmall=7, pages=5, copies=3
                // gives 15*7=105.
                pages *= (copies < 1 ? 1 : copies);
                // With no render mode given, the color flag picks between the color and grayscale
                // modes.
                if (string.IsNullOrEmpty(renderMode))
                {
                    if (color)
                    {
                        renderMode = EbxRenderModes.COLOR;
                    }
                    else
                    {
                        renderMode = EbxRenderModes.GRAYSCALE;
                    }
                }

                // Auto mode is charged at full-color rates.
                if (renderMode == EbxRenderModes.AUTO)
                {
                    renderMode = EbxRenderModes.COLOR;
                }

                if (renderMode == EbxRenderModes.GRAYSCALE)
                {
                    if (largeFormat)
                    {
                        return p.BlackLarge * pages;
                    }
                    else
                    {
                        return p.BlackSmall * pages;
                    }
                }
                else if (renderMode == EbxRenderModes.TWINCOLOR)
                {
                    if (largeFormat)
                    {
                        return p.TwinColorLarge * pages;
                    }
                    else
                    {
                        return p.TwinColorSmall * pages;
                    }
                }
                else if (renderMode == EbxRenderModes.COLOR)
                {
                    if (largeFormat)
                    {
                        return p.FullColorLarge * pages;
                    }
                    else
                    {
                        return p.FullColorSmall * pages;
                    }
                }
                else if (renderMode == EbxRenderModes.ERASABLEBLUE)
                {
                    // Erasable blue is charged at its own rate only on an eco device; otherwise,
                    // including when there is no device, it costs the same as black.
                    if (device != null && device.IsEco)
                    {
                        if (largeFormat)
                        {
                            return p.ErasableBlueLarge * pages;
                        }
                        else
                        {
                            return p.ErasableBlueSmall * pages;
                        }
                    }
                    else
                    {
                        if (largeFormat)
                        {
                            return p.BlackLarge * pages;
                        }
                        else
                        {
                            return p.BlackSmall * pages;
                        }
                    }
                }
            }
            // Reached only when the render mode matches none of the four known modes; such a job
            // is priced at 0.
            Logger.System("CalcPrice").Error("Can't find prices for user '{0}' device '{1}'", user.Name, device.UniqueIdentifier);
            return 0;
        }
    }
}
