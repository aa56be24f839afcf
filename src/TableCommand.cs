/*
 * Supplies lookup tables that map table names to SELECT query templates: a small set filtered by
 * solution alone and a larger set filtered by solution and case. Each template holds
 * composite-format placeholders, where {0} takes the solution id and, where present, {1} takes the
 * case id, so formatting one with string.Format, for instance, turns it into runnable SQL. Both
 * properties build a fresh dictionary on every read, so there is no shared state and no call order
 * to respect. Every template selects all columns, so the rows it returns carry whatever column
 * layout the source table has.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace Discover
{
    /// <summary>
    /// Has only static members, so its maps need no instance. Each pair fits the Tablename and
    /// CommandText parameters of SqlCopy.TransferData once the value is formatted: the key names a
    /// table and the formatted value is the query. TransferData sets no ColumnMappings, and
    /// SqlBulkCopy without mappings matches columns by ordinal position, so for such a copy the
    /// Select * result and the destination table need the same column order, not just the same
    /// column names.
    /// </summary>
    internal class TableCommand
    {
        /// <summary>
        /// Lists the four tables whose templates filter on [solutionId] only, so each string has a
        /// single placeholder. Formatting one with two arguments still works because string.Format
        /// ignores surplus arguments; for example, formatting the PrModel entry with 7 and 3 gives
        /// Select * from PrModel where [solutionId] = 7. The PrSolution key maps to a query that
        /// spells the table prSolution in lower case; the key and the query text are separate
        /// strings, so a lookup must use the key's exact spelling, not the one inside the SQL.
        /// </summary>
        public static Dictionary<string, string> TableCommandMapRoot
        {
            // Dictionary enumeration order is not part of its contract, so code that needs these
            // tables in the order written here should not rely on iterating the returned map.
            get
            {
                // A new dictionary is built on each read, so a caller that adds or removes entries
                // changes only its own copy and the next read sees exactly this list again. The
                // collection initializer calls Add for each pair, so a repeated key would throw
                // ArgumentException every time this getter runs, not only once. Keys use the
                // default string comparer, which is ordinal and case-sensitive, so looking up
                // prsolution fails where PrSolution succeeds.
                return new Dictionary<string, string> {
                    {"PrSolution", "Select * from prSolution where solutionId = {0}"},
                    {"PrModel", "Select * from PrModel where [solutionId] = {0}"},
                    {"PrNode", "Select * from PrNode where [solutionId] = {0}"},
                    {"PrDepot", "Select * from PrDepot where [solutionId] = {0}"}
                };
            }
        }

        /// <summary>
        /// Lists the tables whose templates filter on both a solution and a case, with {0} as the
        /// solution id and {1} as the case id. For example, formatting the PrCase entry with 7 and
        /// 3 yields Select * from PrCase where [solutionId] = 7 and [CaseId] = 3. Formatting a
        /// two-placeholder entry with only one argument makes string.Format throw FormatException,
        /// so code that loops over this map must pass both values even though one entry below uses
        /// only {0}.
        /// </summary>
        public static Dictionary<string, string> TableCommandMap
        {
            // As with the root map, a fresh instance comes back from every read, so the whole list
            // is rebuilt per access; code that looks up many tables can read the property once and
            // keep the result. Entries added to a returned map at runtime are gone on the next
            // read.
            get
            {
                // The case filter column is not uniform: PrCapacityRange, PrFeedstockRange,
                // PrGoalProgramming and PrProductRange compare {1} against [PimsCaseID], the six
                // PrTagMapping entries compare it against [Case], and PrSpreadsheetTables has no
                // case filter, so it returns every row for the solution. Anything that rewrites
                // these strings or derives them from the key must keep those column names. Keys
                // such as PRStCaseInfo, PRStDistribution and PRStQuality are capitalised unlike
                // the rest, and the case-sensitive comparer needs lookups to match exactly. A
                // literal brace added to a template must be doubled for string.Format.
                return new Dictionary<string, string> {
                    {"PrCase", "Select * from PrCase where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrAlternateStream", "Select * from PrAlternateStream where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrAlternateUtility", "Select * from PrAlternateUtility where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrAnalysis", "Select * from PrAnalysis where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrAnalysisDisplayResult", "Select * from PrAnalysisDisplayResult where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrAnalysisVariable", "Select * from PrAnalysisVariable where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrAnalysisVariableIndex", "Select * from PrAnalysisVariableIndex where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrAnalysisVariableResult", "Select * from PrAnalysisVariableResult where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBlend", "Select * from PrBlend where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBlenderBlendQuantity", "Select * from PrBlenderBlendQuantity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBlenderCapacity", "Select * from PrBlenderCapacity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBlenderCapacityLimit", "Select * from PrBlenderCapacityLimit where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBlenderCapacityMember", "Select * from PrBlenderCapacityMember where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBlendQuality", "Select * from PrBlendQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBlendQuantity", "Select * from PrBlendQuantity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBlendRecipe", "Select * from PrBlendRecipe where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBlendTarget", "Select * from PrBlendTarget where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBonusInteraction", "Select * from PrBonusInteraction where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrBound", "Select * from PrBound where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrCapacity", "Select * from PrCapacity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrCapacityLimit", "Select * from PrCapacityLimit where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrCapacityRange", "Select * from PrCapacityRange where [solutionId] = {0} and [PimsCaseID] = {1}"},
                    {"PrCaseSet", "Select * from PrCaseSet where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrCrdBlend", "Select * from PrCrdBlend where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrDisplay", "Select * from PrDisplay where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrDisplayResult", "Select * from PrDisplayResult where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrEconomicSummary", "Select * from PrEconomicSummary where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrErrorMessage", "Select * from PrErrorMessage where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrFeedstockRange", "Select * from PrFeedstockRange where [solutionId] = {0} and [PimsCaseID] = {1}"},
                    {"PrFixedCost", "Select * from PrFixedCost where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGasStream", "Select * from PrGasStream where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGeneralRecursion", "Select * from PrGeneralRecursion where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGlobalStreamLookup", "Select * from PrGlobalStreamLookup where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGoalAnalysis", "Select * from PrGoalAnalysis where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGoalProgramming", "Select * from PrGoalProgramming where [solutionId] = {0} and [PimsCaseID] = {1}"},
                    {"PrGroup", "Select * from PrGroup where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupDemandMarket", "Select * from PrGroupDemandMarket where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupDemandPlant", "Select * from PrGroupDemandPlant where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupInventory", "Select * from PrGroupInventory where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupInventoryQuantity", "Select * from PrGroupInventoryQuantity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupMember", "Select * from PrGroupMember where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupPeriodSpanning", "Select * from PrGroupPeriodSpanning where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupPlantPeriodSpanning", "Select * from PrGroupPlantPeriodSpanning where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupPlantSpanning", "Select * from PrGroupPlantSpanning where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupPurchase", "Select * from PrGroupPurchase where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupQuality", "Select * from PrGroupQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupSale", "Select * from PrGroupSale where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupUnit", "Select * from PrGroupUnit where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupUnitCapacity", "Select * from PrGroupUnitCapacity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupUnitMaterial", "Select * from PrGroupUnitMaterial where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupUnitMember", "Select * from PrGroupUnitMember where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupUnitUtility", "Select * from PrGroupUnitUtility where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupUtilityMember", "Select * from PrGroupUtilityMember where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupUtilityPurchase", "Select * from PrGroupUtilityPurchase where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrGroupUtilitySale", "Select * from PrGroupUtilitySale where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrHydrogenQuality", "Select * from PrHydrogenQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrHydrogenStream", "Select * from PrHydrogenStream where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrInventory", "Select * from PrInventory where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrKpi", "Select * from PrKpi where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrKpiAnchor", "Select * from PrKpiAnchor where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrKpiValue", "Select * from PrKpiValue where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrLink", "Select * from PrLink where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrLocalCostPrice", "Select * from PrLocalCostPrice where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrMarket", "Select * from PrMarket where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrMaterialBalance", "Select * from PrMaterialBalance where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrMode", "Select * from PrMode where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrMpsBound", "Select * from PrMpsBound where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrMpsCols", "Select * from PrMpsCols where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrMpsRange", "Select * from PrMpsRange where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrMpsRhs", "Select * from PrMpsRhs where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrMpsRows", "Select * from PrMpsRows where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrMSSolutions", "Select * from PrMSSolutions where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrOpenInventoryQuality", "Select * from PrOpenInventoryQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrParametricAnalysis", "Select * from PrParametricAnalysis where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrParaObj", "Select * from PrParaObj where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrParaResult", "Select * from PrParaResult where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrPenalty", "Select * from PrPenalty where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrPeriod", "Select * from PrPeriod where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrPimsMsg", "Select * from PrPimsMsg where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrPrimalColumn", "Select * from PrPrimalColumn where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrPrimalRow", "Select * from PrPrimalRow where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrProcessCapacity", "Select * from PrProcessCapacity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrProcessCapacityLimit", "Select * from PrProcessCapacityLimit where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrProductRange", "Select * from PrProductRange where [solutionId] = {0} and [PimsCaseID] = {1}"},
                    {"PrPRow", "Select * from PrPRow where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrPumpCapacityLimit", "Select * from PrPumpCapacityLimit where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrPurchase", "Select * from PrPurchase where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrQuality", "Select * from PrQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRangeAnalysis", "Select * from PrRangeAnalysis where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRangeCost", "Select * from PrRangeCost where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRangeRHS", "Select * from PrRangeRHS where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrReceive", "Select * from PrReceive where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRecursionLog", "Select * from PrRecursionLog where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRecursionLogModel", "Select * from PrRecursionLogModel where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrReportRow", "Select * from PrReportRow where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRFGBlend", "Select * from PrRFGBlend where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRWBlend", "Select * from PrRWBlend where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRWBlendQuantity", "Select * from PrRWBlendQuantity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRWBlendRecipe", "Select * from PrRWBlendRecipe where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRWStream", "Select * from PrRWStream where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRWUnit", "Select * from PrRWUnit where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRWUnitCapacity", "Select * from PrRWUnitCapacity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRWUnitMaterial", "Select * from PrRWUnitMaterial where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRWUnitUtility", "Select * from PrRWUnitUtility where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrRWVTW", "Select * from PrRWVTW where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrSale", "Select * from PrSale where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrScd", "Select * from PrScd where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrScdCharge", "Select * from PrScdCharge where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrScdCut", "Select * from PrScdCut where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrScdCutControl", "Select * from PrScdCutControl where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrScdCutQuality", "Select * from PrScdCutQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrScdCutTbp", "Select * from PrScdCutTbp where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrScdQuality", "Select * from PrScdQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrScdUnit", "Select * from PrScdUnit where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrScdUnitTbp", "Select * from PrScdUnitTbp where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrSetting", "Select * from PrSetting where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrShip", "Select * from PrShip where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrSolutionAnalysis", "Select * from PrSolutionAnalysis where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrSpreadsheetTables", "Select * from PrSpreadsheetTables where [solutionId] = {0}"},
                    {"PRStCaseInfo", "Select * from PRStCaseInfo where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PRStDistribution", "Select * from PRStDistribution where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PRStQuality", "Select * from PRStQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrStream", "Select * from PrStream where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrStreamQuality", "Select * from PrStreamQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrSusceptibility", "Select * from PrSusceptibility where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrTagMappingMarkets", "Select * from PrTagMappingMarkets where [solutionId] = {0} and [Case] = {1}"},
                    {"PrTagMappingMaterials", "Select * from PrTagMappingMaterials where [solutionId] = {0} and [Case] = {1}"},
                    {"PrTagMappingModes", "Select * from PrTagMappingModes where [solutionId] = {0} and [Case] = {1}"},
                    {"PrTagMappingPeriods", "Select * from PrTagMappingPeriods where [solutionId] = {0} and [Case] = {1}"},
                    {"PrTagMappingPlants", "Select * from PrTagMappingPlants where [solutionId] = {0} and [Case] = {1}"},
                    {"PrTagMappingSubmodels", "Select * from PrTagMappingSubmodels where [solutionId] = {0} and [Case] = {1}"},
                    {"PrTrancolBasis", "Select * from PrTrancolBasis where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrTrancolNonBasis", "Select * from PrTrancolNonBasis where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrTransfer", "Select * from PrTransfer where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUnit", "Select * from PrUnit where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUnitofMeasure", "Select * from PrUnitofMeasure where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUnitOperationCapacity", "Select * from PrUnitOperationCapacity where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUnitOperationMaterial", "Select * from PrUnitOperationMaterial where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUnitOperationUtility", "Select * from PrUnitOperationUtility where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUnitProcessLimit", "Select * from PrUnitProcessLimit where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUnitQuality", "Select * from PrUnitQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUOMType", "Select * from PrUOMType where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUpdatedPDist", "Select * from PrUpdatedPDist where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUpdatedPGuess", "Select * from PrUpdatedPGuess where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUpdatedQuality", "Select * from PrUpdatedQuality where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUtility", "Select * from PrUtility where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUtilityBalance", "Select * from PrUtilityBalance where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUtilityLink", "Select * from PrUtilityLink where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUtilityPurchase", "Select * from PrUtilityPurchase where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrUtilitySale", "Select * from PrUtilitySale where [solutionId] = {0} and [CaseId] = {1}"},
                    {"PrVTW", "Select * from PrVTW where [solutionId] = {0} and [CaseId] = {1}"}
                };
            }
        }
    }
}
