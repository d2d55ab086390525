/*
 * Runs a polling loop that prints a label when the scale weight settles. It is active while a
 * document is open, details are in state, print-on-stable is enabled and package-only mode is off.
 * Each pass checks the printer, the plan limit and the weight with its stability flag. It then
 * requires the scale to read zero before the first print and hands the stable weight to one of two
 * strategies chosen by PrintOnStableIfNull. Loop state lives in local variables and is reset
 * whenever the activation conditions lapse. Screens are redrawn only when the last shown type
 * differs, so a prompt is not repainted every 100 ms.
 */
using System;
using System.Linq;
using System.Threading;
using System.Net.Sockets;

namespace BravaTro
{
    public static class PrintOnStable
    {
        /// <summary>
        /// A ProtonName containing NO_PRINT in any letter case skips printer checks. After the
        /// no-printer screen has been shown, the first pass with printers available only refreshes
        /// the screen and still returns false, so printing resumes on the following pass.
        /// </summary>
        private static bool PrinterIsReady()
        {
            if (Global.setting.ProtonName.ToUpper().Contains("NO_PRINT")){
                return true;
            }

            if (Global.printers.Count == 0 && !PrinterCheck.StartPrinterChecking())
            {
                if(DisplayTypes.GetLastType() != (int)screenType.noPrinter){
                    Thread.Sleep(1500);
                    DisplayTypes.ShowNoPrinter();
                    Thread.Sleep(1500);
                }
                return false;
            }
            else
            {
                if (DisplayTypes.GetLastType() == (int)screenType.noPrinter)
                {
                    DisplayTypes.UpdateScreen();
                    Thread.Sleep(1500);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The caller stores the result as its need-zero flag. A zero weight returns false, which
        /// permits the next print. Any nonzero weight returns true, so after every print (or a
        /// negative reading) the scale must go back to zero. The caller only reaches here with
        /// needNullWeight false.
        /// </summary>
        private static bool printStableIfNull(double weight, int isStableWeight, bool needNullWeight)
        {
            if (weight == 0)
            {
                if (DisplayTypes.GetLastType() == (int)screenType.OK
                    || DisplayTypes.GetLastType() == (int)screenType.packageEnd
                    || Global.singleDocDetail == null)
                {
                    return false;
                }
                DisplayTypes.ShowSetGoods(false);
                return false;
            }
            else
            {
                if (!needNullWeight && weight > 0 && Print.TestWeight(weight))
                {
                    Console.WriteLine("Print if printStableIfNull");
                    Print.PrintDetail(1, weight);
                    // The history record is rebuilt from the current item, barcode and detail only
                    // when a record already exists.
                    if (Global.singleDocHistoryRecord != null)
                    {
                        Global.singleDocHistoryRecord = DocDetailTools.FillDocHistoryRecord(Global.singleItem,
                            Global.singleBarcode, Global.singleDocDetail);
                    }
                    DisplayTypes.UpdateScreen();
                }                
            }
            return true;
        }

        /// <summary>
        /// Returns the weight to remember as last printed and reports through isPrint whether a
        /// label was printed. needToChangeWeight is cleared by the caller only after an unstable
        /// reading, so a second print needs the load to move first.
        /// </summary>
        private static double printStable(double weight, int isStableWeight, double last_weight_print, bool needToChangeWeight, out bool isPrint)
        {
            isPrint = false;
            bool weightIsChanged = true;
            if (weight - last_weight_print != 0)
            {
                // With a previous print on record, a gap under 0.01 counts as unchanged: last
                // 1.250 and now 1.255 gives a difference of 0.005, so no print happens and the
                // change-weight prompt appears.
                if (last_weight_print != 0)
                {
                    weightIsChanged = !(Math.Abs(weight - last_weight_print) < 0.01);
                }                
            }

            // A print needs a positive weight that has changed, an unstable reading since the last
            // print and a passing Print.TestWeight; the printed weight becomes the new reference.
            if ((weight > 0) & weightIsChanged && !needToChangeWeight && Print.TestWeight(weight))
            {
                Console.WriteLine("Print if printStable");
                Print.PrintDetail(1, weight);
                if (Global.singleDocHistoryRecord != null)
                {
                    Global.singleDocHistoryRecord = DocDetailTools.FillDocHistoryRecord(Global.singleItem,
                        Global.singleBarcode, Global.singleDocDetail);
                }
                DisplayTypes.UpdateScreen();
                isPrint = true;
                return weight;
            }
            else if (!weightIsChanged && weight != 0)
            {
                if (DisplayTypes.GetLastType() == (int)screenType.changeWeight
                    || DisplayTypes.GetLastType() == (int)screenType.packageEnd
                    || Global.singleDocDetail == null)
                {
                    return last_weight_print;
                }
                DisplayTypes.ShowChangeWeightOrNull();
                return last_weight_print;
            }
            else if (weight == 0 | needToChangeWeight)
            {
                // Going to zero forgets the last printed weight, so the next positive weight
                // always counts as changed.
                if (weight == 0)
                {
                    last_weight_print = 0;
                }
                if (DisplayTypes.GetLastType() == (int)screenType.OK
                    || DisplayTypes.GetLastType() == (int)screenType.packageEnd
                    || Global.singleDocDetail == null)
                {
                    return last_weight_print;
                }
                // Also reached while still waiting for an unstable reading, prompting the operator
                // to put goods on the scale.
                DisplayTypes.ShowSetGoods(true);
                return last_weight_print;
            }

            return last_weight_print;
        }

        /// <summary>
        /// Meant to run for the life of the program; it returns only when MainClass._continue
        /// becomes false.
        /// </summary>
        public static void Print_on_stable()
        {
            int isStableWeight = -1;
            double Weight = 0;
            bool needNullWeight = true;

            double last_weight_print = 0;
            bool needToChangeWeight = true;

            object locker = new object();
            while (MainClass._continue)
            {
                bool readyToPrint = false;
                lock (locker)
                {
                    readyToPrint = Global.document != null
                        && !Global.setting.OnlyPackages
                        && Global.setting.PrintOnStable
                        && Global.state.DocDetail;
                }
                // Activation is re-evaluated on every pass so the inner loop ends as soon as the
                // document, settings or detail state change.
                while (readyToPrint)
                {
                    lock (locker)
                    {
                        readyToPrint = Global.document != null
                        && !Global.setting.OnlyPackages
                        && Global.setting.PrintOnStable
                        && Global.state.DocDetail;
                        if (!readyToPrint)
                        {
                            break;
                        } 
                    }
                    try
                    {                        
                        if (!PrinterIsReady())
                        {
                            Thread.Sleep(500);
                            continue;
                        }
                        if (Global.singleDocDetail == null)
                        {
                            continue;
                        }
                        int? plan = Global.singleDocDetail.Plan;
                        int? fact = Global.singleDocDetail.Fact;

                        // Plan and fact are nullable; if either is null the comparison is false
                        // and printing is not blocked. With plan 10 and fact 10 and
                        // AllowToMakeMore off, the loop just waits.
                        if (((fact >= plan) && (plan > 0)) && Global.setting.AllowToMakeMore == false)
                        {
                            Thread.Sleep(500);
                            continue;
                        }

                        if (!WeightTools.GetWeight(out Weight, out isStableWeight))
                        {
                            // A failed read shows the can't-get-weight screen unless the scale-off
                            // or 1C-data screen is already up, so those messages are not replaced.
                            if (DisplayTypes.GetLastType() != (int)screenType.scaleIsOff
                                && DisplayTypes.GetLastType() != (int)screenType.cantRead1CData)
                            {
                                DisplayTypes.ShowCantGetWeight();
                                Thread.Sleep(500);
                            }                            
                            continue;
                        }
                        if (isStableWeight == 0)
                        {
                            // An unstable reading arms printStable for the next stable weight.
                            needToChangeWeight = false;
                            if (DisplayTypes.GetLastType() == (int)screenType.noStable
                                || DisplayTypes.GetLastType() == (int)screenType.cantRead1CData)
                            {
                                continue;
                            }
                            DisplayTypes.ShowWeightNoStable();
                            Thread.Sleep(100);
                            continue;
                        }
                        // needNullWeight starts true, so on activation a loaded scale gets the
                        // set-zero prompt until it reads zero once.
                        if (needNullWeight && (Weight != 0))
                        {
                            if (DisplayTypes.GetLastType() == (int)screenType.mustNull
                                || DisplayTypes.GetLastType() == (int)screenType.cantRead1CData)
                            {
                                continue;
                            }
                            DisplayTypes.ShowSetZero();
                            Thread.Sleep(100);
                            continue;
                        }
                        if (needNullWeight && (Weight == 0))
                        {
                            needNullWeight = false;
                        }
                        DisplayTypes.ClearError();

                        if (Global.setting.PrintOnStableIfNull)
                        {
                            needNullWeight = printStableIfNull(Weight, isStableWeight, needNullWeight);
                        }
                        else
                        {
                            bool isPrint = false;
                            last_weight_print = printStable(Weight, isStableWeight, last_weight_print, needToChangeWeight, out isPrint);
                            if (isPrint)
                            {
                                // After a print the weight must pass through an unstable reading
                                // before another label can be printed.
                                needToChangeWeight = true;
                            }
                        }

                        
                        // A pending error message is shown for two seconds on each pass while it
                        // stays set.
                        if (Global.ErrorMessage != "")
                        {
                            DisplayTypes.ShowError(Global.ErrorMessage, true);
                            Thread.Sleep(2000);
                        }
                        Thread.Sleep(100);
                    }
                    catch (Exception e)
                    {
                        // Exceptions are logged and shown only while detail state is still on;
                        // either way the inner loop goes on.
                        if (Global.state.DocDetail)
                        {
                            Global.logger.AddErrorFormat("Printing error: {0}", e);
                            DisplayTypes.ShowError("Ошибка при печати по стабилизации", true);
                        }                        
                    }
                }
                // Reset so that the next activation again starts by requiring a zero reading and
                // an unstable reading.
                isStableWeight = -1;
                Weight = 0;
                needNullWeight = true;

                last_weight_print = 0;
                needToChangeWeight = true;
                
                Thread.Sleep(100);
            }
        }
    }
}
