/*
 * Converts quote records and bar records into ReadingRecord lists, copying a label and two numbers
 * per item. Each method returns a new list, which is empty when there is no input.
 */
using System;
using System.Collections.Generic;

internal sealed class RecordConverter
{
    public RecordConverter()
    {
    }

    internal static List<ReadingRecord> ConvertQuotes(ScanResult scanResult, bool option)
    {
        List<ReadingRecord> readings = new List<ReadingRecord>();
        if (scanResult.GetResults() != null && scanResult.GetResults().Count != 0)
        {
            foreach (QuoteRecord record in scanResult.GetResults())
            {
                // Drops prices that are zero, negative or still unset at -1. The rest are kept if
                // the price moved, the delta is positive, or the record is flagged. For example,
                // current 10, previous 10, delta 0 and unflagged is dropped.
                if (!(record.GetCurrentPrice() <= 0f) && (record.GetCurrentPrice() != record.GetPreviousPrice() || !(record.GetDelta() <= 0f) || record.IsFlagged()))
                {
                    ReadingRecord reading = new ReadingRecord();
                    reading.Label(record.GetName().ToString());
                    reading.PrimaryValue(record.GetCurrentPrice());
                    reading.SecondaryValue(record.GetDelta());
                    readings.Add(reading);
                }
            }
        }
        return readings;
    }

    internal static List<ReadingRecord> ConvertBars(List<SecurityRecord> barList)
    {
        List<ReadingRecord> readings = new List<ReadingRecord>();
        if (barList != null && barList.Count != 0)
        {
            foreach (SecurityRecord bar in barList)
            {
                ReadingRecord reading = new ReadingRecord();
                // The seven values are cast to int, dropping any fraction, and fill DateTime's
                // year, month, day, hour, minute, second and millisecond in that order. An
                // out-of-range value throws ArgumentOutOfRangeException.
                DateTime dateTime = new DateTime((int)bar.Volume(), (int)bar.Decimals(), (int)bar.Session(), (int)bar.Flags(), (int)bar.Category(), (int)bar.Exchange(), (int)bar.Sector());
                reading.Label(bar.Name());
                reading.PrimaryValue(bar.Low());
                reading.SecondaryValue(bar.Open());
                reading.RecordedAt(dateTime);
                readings.Add(reading);
            }
        }
        return readings;
    }
}
