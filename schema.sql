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
    no_colisgrille bigint, vrac boolean NOT NULL DEFAULT false, pm boolean NOT NULL DEFAULT false,
    no_sequencephoto bigint, quarantaine integer NOT NULL DEFAULT 0);
DO $$ BEGIN
    FOR i IN 1..60 LOOP EXECUTE format('ALTER TABLE modele ADD COLUMN propriete%s text', i); END LOOP;
    FOR i IN 1..20 LOOP EXECUTE format('ALTER TABLE critmod ADD COLUMN propriete%s text', i); END LOOP;
END $$;
CREATE TABLE article (
    no_article bigserial PRIMARY KEY, no_critmod bigint, no_magasin bigint, no_libtaille bigint,
    pa_hc numeric, pa numeric, pva numeric, pamp numeric, pvaht numeric, qsm integer NOT NULL DEFAULT 0);

-- Model creation: barcodes (code.type = TTypeDeCode as int) linked to a variant's size, the sequence of the
-- generated EAN-13, and the availabilities of a variant per size.
CREATE TABLE code (no_code bigserial PRIMARY KEY, code text, type integer NOT NULL DEFAULT 0);
CREATE TABLE critcode (no_critcode bigserial PRIMARY KEY, no_code bigint, no_critmod bigint, no_libtaille bigint);
CREATE SEQUENCE seq_ean13;
CREATE TABLE disponibilite (
    no_disponibilite bigserial PRIMARY KEY, no_critmod bigint, no_libtaille bigint, typedispo integer NOT NULL DEFAULT 0,
    datedispo date, stockfourn integer NOT NULL DEFAULT 0, typedispopack integer NOT NULL DEFAULT 0, datedispopack date,
    datemep date, vrac boolean, taillefour text);

-- Budget import (IBudget on Extracteur): a referencier's layout of a file (each field named by its ChampDImportation
-- value at its column, from 1; the options by their OptionImportion value), the budgets, the record of imported files.
CREATE TABLE param_referencier_champ (
    no_param_referencier_champ bigserial PRIMARY KEY, no_param_referencier bigint NOT NULL, champ text NOT NULL,
    position integer NOT NULL, separateur text NOT NULL DEFAULT ';');
CREATE TABLE param_referencier_option (
    no_param_referencier_option bigserial PRIMARY KEY, no_param_referencier bigint NOT NULL, option text NOT NULL,
    valeur boolean NOT NULL DEFAULT true);
CREATE TABLE budget (
    no_budget bigserial PRIMARY KEY, no_collection bigint NOT NULL, no_fournisseur bigint, no_classification bigint,
    qte integer NOT NULL DEFAULT 0, montant numeric NOT NULL DEFAULT 0);
CREATE TABLE fichier_import (
    no_fichier_import bigserial PRIMARY KEY, nom text, typeimport integer, no_param_referencier bigint, lignes integer,
    dateimport timestamp NOT NULL DEFAULT now());

-- MetierMvt (stock movements between stores): the stores the user may emit from / receive into, the profiles,
-- the supplier orders, the movement tree, the header links, and the tag codes not yet given to a header.
ALTER TABLE magasin ADD COLUMN emis boolean NOT NULL DEFAULT true, ADD COLUMN recept boolean NOT NULL DEFAULT true;
CREATE TABLE profil (no_profil bigserial PRIMARY KEY, no_rev_user bigint NOT NULL DEFAULT 0);
CREATE TABLE entcde (no_entcde bigserial PRIMARY KEY, no_magasin bigint);
CREATE TABLE mvtent (no_mvtent bigserial PRIMARY KEY, optionent integer NOT NULL DEFAULT 0, no_membre bigint, no_collection bigint,
    no_fournisseur bigint, politiquedesaisie integer NOT NULL DEFAULT 0);
CREATE TABLE mvtcde (no_mvtcde bigserial PRIMARY KEY, no_mvtent bigint, no_entcde bigint, no_magasin bigint, no_magasinrec bigint,
    coefpa numeric NOT NULL DEFAULT 1);
CREATE TABLE mvtmagasin (no_mvtmagasin bigserial PRIMARY KEY, no_mvtent bigint, typeent integer NOT NULL DEFAULT 0,
    soustype integer NOT NULL DEFAULT 0, datevaleur timestamp NOT NULL DEFAULT now(), no_magasin bigint NOT NULL,
    no_magasinlien bigint, sens integer NOT NULL DEFAULT 0, tag text);
CREATE TABLE mvtlig (no_mvtlig bigserial PRIMARY KEY, no_mvtmagasin bigint, no_critmod bigint, heureutc timestamp, no_rev_profil bigint);
CREATE TABLE mvtdet (no_mvtdet bigserial PRIMARY KEY, no_mvtlig bigint, qt_cde integer NOT NULL DEFAULT 0);
CREATE TABLE mvtmagasinlien (no_mvtmagasinlien bigserial PRIMARY KEY, no_mvtmagasinref bigint, no_mvtmagasinvers bigint);
CREATE TABLE code_guid (no_code_guid bigserial PRIMARY KEY, code text NOT NULL);
CREATE VIEW _view_code_guid AS SELECT no_code_guid, code FROM code_guid c
    WHERE NOT EXISTS (SELECT 1 FROM mvtmagasin m WHERE m.tag = trim(both '*' from c.code));

-- Model sheet: the model's themes, the values of the lookup properties of the variants
-- (property numero = n for CritPropriete<n>); the photos of the tiles are the slideshows' below.
CREATE TABLE theme (no_theme bigserial PRIMARY KEY, no_modele bigint, libelle text);
CREATE TABLE critpropriete (no_critpropriete bigserial PRIMARY KEY, numero integer, libelle text);

-- Classification screen: the websites and a classification's catalogue data per website
-- (siclassification), the taxes, the label layouts, and the photos of the slideshows stored under their sequence number.
CREATE TABLE website (no_website bigserial PRIMARY KEY, code text, libelle text);
CREATE TABLE siclassification (
    no_siclassification bigserial PRIMARY KEY, no_classification bigint, no_website bigint, libelle text, description text,
    summary text, ordre integer NOT NULL DEFAULT 0, no_sequencephoto bigint);
CREATE TABLE groupe_taxe (no_groupe_taxe bigserial PRIMARY KEY, code text, libelle text);
CREATE TABLE etiquette (no_etiquette bigserial PRIMARY KEY, code text, libelle text);
CREATE TABLE photo (no_photo bigserial PRIMARY KEY, no_diaporama bigint, image bytea);
CREATE SEQUENCE diaporama_seq;

-- Model import and creation (IModeleNew): the sizes of a grid, the staged models (modele = the JSON of
-- StructureModele.ToJSON()), a model's sub-family code, and the classification's labels read when a model is loaded.
CREATE TABLE libtaille (no_libtaille bigserial PRIMARY KEY, no_grille_taille bigint, libelle text, ordre integer NOT NULL DEFAULT 0);
CREATE TABLE tmpmodele (
    no_tmpmodele bigserial PRIMARY KEY, modele json, groupinsert text, datemodification timestamp, quarantaine integer NOT NULL DEFAULT 0,
    no_critmod bigint, no_modele bigint, no_fournisseur bigint, no_classification bigint, no_collection bigint, no_marque bigint);
CREATE TABLE ref_sous_famille (no_ref_sous_famille bigserial PRIMARY KEY, code_sous_famille text);
CREATE TABLE ref_rfs_modele (no_ref_rfs_modele bigserial PRIMARY KEY, no_ref_sous_famille bigint, no_modele bigint);
-- The labels of a classification and its parents, from the root.
CREATE FUNCTION getnomclassification(bigint) RETURNS text[] LANGUAGE sql AS $$
    WITH RECURSIVE p(lien, libelle, n) AS (SELECT no_classificationlien, libelle, 0 FROM classification WHERE no_classification = $1
        UNION ALL SELECT c.no_classificationlien, c.libelle, p.n + 1 FROM classification AS c JOIN p ON c.no_classification = p.lien)
    SELECT array_agg(libelle ORDER BY n DESC) FROM p $$;
-- A classification's label: its code, then its labels.
CREATE FUNCTION classLibelle(text, text) RETURNS text LANGUAGE sql AS $$ SELECT trim(coalesce($1, '') || ' ' || coalesce($2, '')) $$;
