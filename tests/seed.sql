CREATE TABLE Colors (id INTEGER, name TEXT, kind TEXT);
INSERT INTO Colors VALUES (1, 'Red', 'warm'), (2, 'Blue', 'cool'), (3, 'Orange', 'warm'), (4, 'Yellow', 'warm');
