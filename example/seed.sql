CREATE TABLE Cities (code TEXT, name TEXT, country TEXT);
INSERT INTO Cities VALUES ('TPE', 'Taipei', 'TW'), ('KHH', 'Kaohsiung', 'TW'), ('NRT', 'Tokyo', 'JP'), ('RMQ', 'Taichung', 'TW');
