/*
 * Helpers of the SQLite server data layer append WHERE-clause fragments for event filters to
 * StringBuilders owned by the caller. Each filter mixes min/max ranges and single values, joined
 * with OR inside one " AND ( ... )" group. filterValuesCounter must equal the total number of
 * ranges plus values, so that the closing parenthesis is written after the last one. Values are
 * appended as their ToString text, without quoting or parameters, and a counter of zero opens no
 * group.
 */
using System.Collections.Generic;
using System.Text;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class PQSSQLiteServerDAL : FENROBEXServerDAL
    {
        #region GetRegEventDetails Query Group SQlite
        /// <summary>
        /// Matches a row when any of three columns falls in a range or in the value set. For
        /// example, range 1–5, values {7, 8} and counter 3 give " AND (A BETWEEN 1 AND 5 OR B
        /// BETWEEN 1 AND 5 OR C BETWEEN 1 AND 5 OR A IN (7,8) OR B IN (7,8) OR C IN (7,8))".
        /// </summary>
        private void AddFeederOrNetworkFilter<T>(StringBuilder filterQuery, List<FENROBEX.Data.Events.Filters.MinMaxPair<T>> minMaxValueList, HashSet<T> valueList, string filterAName, string filterBName, string filterCName, int filterValuesCounter)
        {
            int filterValuesCounterRun = 0;

            if (filterValuesCounter > 0)
                filterQuery.Append(" AND (");

            foreach (FENROBEX.Data.Events.Filters.MinMaxPair<T> item in minMaxValueList)
            {
                filterQuery.Append(filterAName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);
                filterQuery.Append(" OR ");
                filterQuery.Append(filterBName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);
                filterQuery.Append(" OR ");
                filterQuery.Append(filterCName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);

                filterValuesCounterRun++;
                // While more ranges or values follow, the group stays open with OR. After the last
                // one, ")" closes the group opened by " AND (".
                if (filterValuesCounterRun < filterValuesCounter)
                    filterQuery.Append(" OR ");
                else
                    filterQuery.Append(")");
            }

            StringBuilder listA = null;
            StringBuilder listB = null;
            StringBuilder listC = null;

            // The IN lists are started only when values remain after the ranges, that is, when the
            // counter is larger than the number of ranges.
            if (filterValuesCounterRun < filterValuesCounter)
            {
                listA = new StringBuilder();
                listB = new StringBuilder();
                listC = new StringBuilder();

                listA.Append(filterAName + " IN (");
                listB.Append(filterBName + " IN (");
                listC.Append(filterCName + " IN (");
            }

            foreach (T item in valueList)
            {
                listA.Append(item);
                listB.Append(item);
                listC.Append(item);

                filterValuesCounterRun++;

                // The last value closes each IN list, and the group's own closing parenthesis is
                // added when the three lists are joined below.
                if (filterValuesCounterRun < filterValuesCounter)
                {
                    listA.Append(",");
                    listB.Append(",");
                    listC.Append(",");
                }
                else
                {
                    listA.Append(")");
                    listB.Append(")");
                    listC.Append(")");
                }
            }

            if (listA != null)
            {
                filterQuery.Append(listA + " OR " + listB + " OR " + listC + ")");
            }
        }

        #endregion

        /// <summary>
        /// Writes the same single-column condition to both builders, so the PQ and system queries
        /// get identical fragments. For example, range 10–20 and value 5 with counter 2 give " AND
        /// (F BETWEEN 10 AND 20 OR F = 5)" in each.
        /// </summary>
        private void AddPQAndSystemFilterQuery<T>(StringBuilder PQFilterQuery, StringBuilder systemFilterQuery, string filterName, List<FENROBEX.Data.Events.Filters.MinMaxPair<T>> minMaxValueList, List<T> valueList, int filterValuesCounter)
        {
            int filterValuesCounterRun = 0;

            if (filterValuesCounter > 0)
            {
                PQFilterQuery.Append(" AND (");
                systemFilterQuery.Append(" AND (");
            }

            foreach (FENROBEX.Data.Events.Filters.MinMaxPair<T> item in minMaxValueList)
            {
                PQFilterQuery.Append(filterName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);
                systemFilterQuery.Append(filterName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);

                // Ranges and single values share one running count, so the OR or ")" choice here
                // and in the value loop depends on how many items of both kinds came before.
                filterValuesCounterRun++;
                if (filterValuesCounterRun < filterValuesCounter)
                {
                    PQFilterQuery.Append(" OR ");
                    systemFilterQuery.Append(" OR ");
                }
                else
                {
                    PQFilterQuery.Append(")");
                    systemFilterQuery.Append(")");
                }
            }

            foreach (T item in valueList)
            {
                PQFilterQuery.Append(filterName + " = " + item);
                systemFilterQuery.Append(filterName + " = " + item);

                filterValuesCounterRun++;
                if (filterValuesCounterRun < filterValuesCounter)
                {
                    PQFilterQuery.Append(" OR ");
                    systemFilterQuery.Append(" OR ");
                }
                else
                {
                    PQFilterQuery.Append(")");
                    systemFilterQuery.Append(")");
                }
            }
        }
    }
}
