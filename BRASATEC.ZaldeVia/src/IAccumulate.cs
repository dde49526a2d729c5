/*
 * Contract for a disposable source, opened from a file name, that yields rows as string arrays
 * with field headers, a progress value and prep and clean-up steps.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    public interface IAccumulate : IEnumerable<string[]>, IDisposable
    {
        CAccumulate Parent { get; set; }

        // Initializers
        void Open(string strFileName);

        // Features
        string AccumulateFeature { get; }
        int Progress { get; }
        string[] GetFieldHeaders();

        // Operations
        bool PrepAccumulate();

        void CleanUpAccumulate();
    }
}
