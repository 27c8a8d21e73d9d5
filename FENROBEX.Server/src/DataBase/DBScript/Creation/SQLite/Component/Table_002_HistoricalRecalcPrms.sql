-- The parameter configuration of each resolution and recalc group of HistoricalCalc (AbstractLayer.HistoricalRecalcPrms);
-- InsertNewRecordForCalculation's INSERT OR IGNORE keeps the first configuration of a resolution and group.
CREATE TABLE HistoricalRecalcPrms (
    Resolution INTEGER NOT NULL,
    RecalcGroup INTEGER NOT NULL,
    GroupConfiguration TEXT,
    PRIMARY KEY (Resolution, RecalcGroup)
);
GO
