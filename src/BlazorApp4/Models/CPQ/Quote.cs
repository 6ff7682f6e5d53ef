/*
 * Quote pricing model in which a quote holds groups and each group holds lines. Every total is
 * computed on read by summing the level below, so nothing is cached and an edit to a line shows at
 * once in group and quote figures. A line has a one-off price per unit and, when IsRecurring, a
 * monthly price charged over Term months. The profit percent properties return a fraction of sell,
 * and 0 when sell is zero or negative.
 */
namespace BlazorApp4.Models.CPQ
{
    public class Quote
    {
        public string? Title { get; set; }
        public string? QuoteNumber { get; set; }

        public Guid QuoteId { get; set; }

        public List<QuoteGroup> Groups { get; set; } = new List<QuoteGroup>();


        /// <summary>
        /// Only lines with IsRecurring contribute; non-recurring lines add 0.
        /// </summary>
        public decimal MonthlyRecurringSell
        {
            get
            {
                return Groups.Sum(x => x.MonthlyRecurringSell);
            }
        }

        public decimal TotalCost
        {
            get
            {
                return Groups.Sum(x => x.TotalCost);
            }
        }
        public decimal TotalSell
        {
            get
            {
                return Groups.Sum(x => x.TotalSell);
            }
        }

        public decimal TotalProfit
        {
            get
            {
                return Groups.Sum(x => x.TotalProfit);
            }
        }

        /// <summary>
        /// This is a fraction, not a percentage: sell 200 and cost 150 give (200 - 150) / 200 =
        /// 0.25. The guard also avoids dividing by zero on an empty quote.
        /// </summary>
        public decimal TotalDealProfitPercent
        {
            get
            {
                if (TotalSell <= 0)
                {
                    return 0;
                }

                return (TotalSell - TotalCost) / TotalSell;
            }
        }

    }

    public class QuoteGroup
    {
        public string? Name { get; set; }
        /// <summary>
        /// View state for showing the group's lines; it plays no part in any total.
        /// </summary>
        public bool IsExpanded { get; set; } = false; 

        public List<QuoteLine> QuoteLines { get; set; } = new List<QuoteLine>();
        public decimal MonthlyRecurringCost
        {
            get
            {
                return QuoteLines.Sum(x => x.MonthlyRecurringCost);
            }
        }
        
        public decimal MonthlyRecurringSell
        {
            get
            {
                return QuoteLines.Sum(x => x.MonthlyRecurringSell);
            }
        }

        /// <summary>
        /// The same fraction as TotalDealProfitPercent, but over one month of recurring amounts:
        /// monthly sell 50 and cost 40 give 0.2.
        /// </summary>
        public decimal MonthlyRecurringDealProfitPercent
        {
            get
            {
                if (MonthlyRecurringSell <= 0)
                {
                    return 0;
                }

                return (MonthlyRecurringSell - MonthlyRecurringCost) / MonthlyRecurringSell;
            }
        }

        public decimal TotalCost
        {
            get
            {
                return QuoteLines.Sum(x => x.TotalCost);
            }
        }
        public decimal TotalSell
        {
            get
            {
                return QuoteLines.Sum(x => x.TotalSell);
            }
        }

        public decimal TotalProfit
        {
            get
            {
                return QuoteLines.Sum(x => x.TotalProfit);
            }
        }

        public decimal TotalDealProfitPercent
        {
            get
            {
                if (TotalSell <= 0)
                {
                    return 0;
                }

                return (TotalSell - TotalCost) / TotalSell;
            }
        }
    }

    /// <summary>
    /// One product entry. It charges Quantity units at SellPrice and CostPrice once and, if
    /// IsRecurring, adds RecurringSellPrice and RecurringCostPrice per unit per month for Term
    /// months.
    /// </summary>
    public class QuoteLine
    {
            public string? ProductName { get; set; }
            public string? Description { get; set; }
            public bool IsRecurring { get; set; }
            public int Term { get; set; }
            public DateTime? StartDate { get; set; }

            /// <summary>
            /// Null while StartDate is null. AddMonths keeps the day but clamps it to the month's
            /// end, so a start on the 31st plus one month lands on the last day of a shorter month.
            /// </summary>
            public DateTime? EndDate { get { return StartDate?.AddMonths(Term); } }

            public decimal Quantity { get; set; }

            public decimal CostPrice { get; set; }

            public decimal SellPrice { get; set; }

            public decimal RecurringCostPrice { get; set; }

            public decimal RecurringSellPrice { get; set; }

            public decimal TotalInitialSell
            {
                get
                {
                    return Quantity * SellPrice;
                }
            }

            public decimal TotalInitialCost
            {
                get
                {
                    return Quantity * CostPrice;
                }
            }

            public decimal TotalInitialProfit
            {
                get
                {
                    return Quantity * (SellPrice - CostPrice);
                }
            }

            /// <summary>
            /// The whole-term amount: Term 36, Quantity 2 and monthly price 10 give 36 × 2 × 10 =
            /// 720. It returns 0 when the line is not recurring, whatever Term holds.
            /// </summary>
            public decimal TotalRecurringSell
            {
                get
                {
                    if (IsRecurring)
                    {
                        return Term * Quantity * RecurringSellPrice;
                    }

                    return 0;
                }
            }
            public decimal TotalRecurringCost
            {
                get
                {
                    if (IsRecurring)
                    {
                        return Term * Quantity * RecurringCostPrice;
                    }

                    return 0;
                }
            }

            public decimal TotalRecurringProfit
            {
                get
                {
                    if (IsRecurring)
                    {
                        return Term * Quantity * (RecurringSellPrice - RecurringCostPrice);
                    }

                    return 0;
                }
            }

            /// <summary>
            /// One-off plus whole-term recurring: Quantity 2, SellPrice 100, RecurringSellPrice 10
            /// and Term 12 give 200 + 240 = 440. The IsRecurring test repeats the one inside
            /// TotalRecurringSell and does not change the result.
            /// </summary>
            public decimal TotalSell
            {
                get
                {
                    return TotalInitialSell + (IsRecurring ? TotalRecurringSell : 0);
                }
            }

            public decimal TotalCost
            {
                get
                {
                    return TotalInitialCost + (IsRecurring ? TotalRecurringCost : 0);
                }
            }

            /// <summary>
            /// Equals TotalInitialProfit plus TotalRecurringProfit, because both sums split the
            /// same way.
            /// </summary>
            public decimal TotalProfit
            {
                get
                {
                    return TotalSell - TotalCost;
                }
            }

            /// <summary>
            /// The monthly figures cover all units for one month and ignore Term. QuoteGroup sums
            /// these for its MonthlyRecurringSell and MonthlyRecurringCost.
            /// </summary>
            public decimal MonthlyRecurringProfit
            {
                get
                {
                    if (IsRecurring)
                    {
                        return Quantity * (RecurringSellPrice - RecurringCostPrice);
                    }

                    return 0;
                }
            }

            public decimal MonthlyRecurringSell
            {
                get
                {
                    if (IsRecurring)
                    {
                        return Quantity * RecurringSellPrice;
                    }

                    return 0;
                }
            }

            public decimal MonthlyRecurringCost
            {
                get
                {
                    if (IsRecurring)
                    {
                        return Quantity * RecurringCostPrice;
                    }

                    return 0;
                }
            }

    }

    /// <summary>
    /// A nested product tree. Children is nullable, so code that walks it must allow for null as
    /// well as an empty list.
    /// </summary>
    public class ProductTreeNode
    {
        public string? Name { get; set; }
        public List<ProductTreeNode>? Children { get; set; }

        public bool IsExpanded { get; set; } = false;
    }

    /// <summary>
    /// A flat product row that names its parent's Id in ParentId, which may be null.
    /// </summary>
    public class FlatProductTree
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public Guid? ParentId { get; set; }

        public string? Type { get; set; }
    }
}
