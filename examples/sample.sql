-- Sample data for the example: the install information of entry SAMPLE0001 (loaded by examples/run.sh).
\connect superstream
INSERT INTO sscm.cminimst VALUES ('SAMPLE0001', 'localhost', 'nx', '1') ON CONFLICT DO NOTHING;
INSERT INTO sscm.cminhmst VALUES ('SAMPLE0001', '01', 'NX', '5', '1', '0', '2024-04-01 10:00:00') ON CONFLICT DO NOTHING;
INSERT INTO sscm.cminhmst VALUES ('SAMPLE0001', '02', 'FA', '5', '0', '2', '2024-04-01 10:05:00') ON CONFLICT DO NOTHING;
