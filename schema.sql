-- Tables, columns and functions that the jobs use. Keys are bigint, named no_<table> (the replicator's convention).

-- The user's settings (name/value pairs) and the stores.
CREATE TABLE parametre_user (nom text PRIMARY KEY, valeur text);
CREATE TABLE magasin (no_magasin bigserial PRIMARY KEY, code integer NOT NULL DEFAULT 0, nom text);
