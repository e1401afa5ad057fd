-- Tables, columns and functions that the jobs use. Keys are bigint, named no_<table> (the replicator's convention).

-- The user's settings (name/value pairs) and the stores.
CREATE TABLE parametre_user (nom text PRIMARY KEY, valeur text);
CREATE TABLE magasin (no_magasin bigserial PRIMARY KEY, code integer NOT NULL DEFAULT 0, nom text);

-- Reference tables shared by several parts.
CREATE TABLE collection (no_collection bigserial PRIMARY KEY, libelle text);
CREATE TABLE saison (no_saison bigserial PRIMARY KEY, libelle text);
CREATE TABLE niveau1 (no_niveau1 bigserial PRIMARY KEY, libelle text);
CREATE TABLE niveau2 (no_niveau2 bigserial PRIMARY KEY, libelle text);
CREATE TABLE niveau3 (no_niveau3 bigserial PRIMARY KEY, libelle text);
CREATE TABLE niveau4 (no_niveau4 bigserial PRIMARY KEY, libelle text);
CREATE TABLE categorie1 (no_categorie1 bigserial PRIMARY KEY, libelle text);
CREATE TABLE categorie2 (no_categorie2 bigserial PRIMARY KEY, libelle text);
CREATE TABLE categorie3 (no_categorie3 bigserial PRIMARY KEY, libelle text);
CREATE TABLE categorie4 (no_categorie4 bigserial PRIMARY KEY, libelle text);
CREATE TABLE marque (no_marque bigserial PRIMARY KEY, nom text);
CREATE TABLE pays (no_pays bigserial PRIMARY KEY, pays text, province text NOT NULL DEFAULT '');
CREATE TABLE fournisseur (no_fournisseur bigserial PRIMARY KEY, nom text, quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE lienfourmarque (no_lienfourmarque bigserial PRIMARY KEY, no_fournisseur bigint, no_marque bigint);
CREATE TABLE grille_taille (no_grille_taille bigserial PRIMARY KEY, libelle text, quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE colisgrille (no_colisgrille bigserial PRIMARY KEY, libelle text);

-- The product tree. A classification's tax and label defaults are read by the importers as sous_famille: one stored value.
CREATE TABLE classification (
    no_classification bigserial PRIMARY KEY, code text, libelle text, t_coderef text, hscode text, options text,
    no_classificationlien bigint, terminal boolean NOT NULL DEFAULT false, use boolean NOT NULL DEFAULT true,
    no_grille_taille bigint, no_groupe_taxe bigint, no_etiquette bigint, no_saison bigint);
CREATE VIEW sous_famille AS SELECT no_classification AS no_sous_famille, no_groupe_taxe, no_etiquette FROM classification;

-- Models, their variants and the articles per store and size. no_sous_famille is the same value as no_classification.
CREATE TABLE modele (
    no_modele bigserial PRIMARY KEY, code_modele text, libelle text, no_classification bigint,
    no_sous_famille bigint GENERATED ALWAYS AS (no_classification) STORED,
    no_categorie1 bigint, no_categorie2 bigint, no_categorie3 bigint, no_categorie4 bigint, no_marque bigint, no_pays bigint,
    no_grille_taille bigint, no_groupe_taxe bigint, no_etiquette bigint, codedouane text, zonage text, coderef text,
    ecotaxeht numeric NOT NULL DEFAULT 0, poids integer, encombrement integer, volume integer[]);
CREATE TABLE critmod (
    no_critmod bigserial PRIMARY KEY, no_modele bigint, libelle text, tag text, zonage text, coderef text,
    no_saison bigint, no_collection bigint, no_niveau1 bigint, no_niveau2 bigint, no_niveau3 bigint, no_niveau4 bigint,
    no_colisgrille bigint, vrac boolean NOT NULL DEFAULT false, pm boolean NOT NULL DEFAULT false, prixdif boolean NOT NULL DEFAULT false,
    no_sequencephoto bigint, quarantaine integer NOT NULL DEFAULT 0);
DO $$ BEGIN
    FOR i IN 1..60 LOOP EXECUTE format('ALTER TABLE modele ADD COLUMN propriete%s text', i); END LOOP;
    FOR i IN 1..20 LOOP EXECUTE format('ALTER TABLE critmod ADD COLUMN propriete%s text', i); END LOOP;
END $$;
CREATE TABLE article (
    no_article bigserial PRIMARY KEY, no_critmod bigint, no_magasin bigint, no_libtaille bigint,
    pa_hc numeric, pa numeric, pva numeric, pamp numeric, pvaht numeric, qsm integer NOT NULL DEFAULT 0);

-- Classification screen (001_BaseSetup): the websites and a classification's catalogue data per website
-- (siclassification), the taxes, the label layouts, and the photos of the slideshows stored under their sequence number.
CREATE TABLE website (no_website bigserial PRIMARY KEY, code text, libelle text);
CREATE TABLE siclassification (
    no_siclassification bigserial PRIMARY KEY, no_classification bigint, no_website bigint, libelle text, description text,
    summary text, ordre integer NOT NULL DEFAULT 0, no_sequencephoto bigint);
CREATE TABLE groupe_taxe (no_groupe_taxe bigserial PRIMARY KEY, code text, libelle text);
CREATE TABLE etiquette (no_etiquette bigserial PRIMARY KEY, code text, libelle text);
CREATE TABLE photo (no_photo bigserial PRIMARY KEY, no_diaporama bigint, image bytea);
CREATE SEQUENCE diaporama_seq;
