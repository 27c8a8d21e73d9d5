-- The parameter configuration of each resolution and recalc group of HistoricalCalc (AbstractLayer.HistoricalRecalcPrms);
-- InsertNewRecordForCalculation's ON CONFLICT DO NOTHING keeps the first configuration of a resolution and group.
CREATE TABLE HistoricalRecalcPrms (
    Resolution SMALLINT NOT NULL,
    RecalcGroup SMALLINT NOT NULL,
    GroupConfiguration TEXT,
    PRIMARY KEY (Resolution, RecalcGroup)
);
GO
