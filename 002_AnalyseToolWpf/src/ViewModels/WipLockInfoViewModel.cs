/*
 * Display data for one lock entry; CreatedString gives Created as "yyyy-MM-dd HH:mm:ss", or null
 * when unset.
 */
using System;

namespace AnalyseToolWpf.ViewModels
{
    public class WipLockInfoViewModel
    {
        public string Comment { get; set; }
        public string Operator { get; set; }
        public DateTime? Created { get; set; }
        public string CreatedString => Created?.ToString("yyyy-MM-dd HH:mm:ss");
        public string StepId { get; set; }
    }
}
