/*
 * Lists theme records in a grid, one text column per row, with the record itself kept beside it.
 */
using System.Collections.Generic;
using Browse;
using Listes;
using FicheStock.Modele;
using ralrifen_GestionStock.Metier.Mouvement;
using AvTextBox;
using Parametre;

namespace FicheStock.Modele
{
    internal class BrowseTheme : BrowseMem<MetierModele.Theme>
    {
        public BrowseTheme()
        {
            AppelLigneParLigne += new TAppelLigneParLigne(BrowseTheme_AppelLigneParLigne);
        }

        void BrowseTheme_AppelLigneParLigne(List<MetierModele.Theme> Liste, MetierModele.Theme DonneeDansListe, BListViewItem Ligne)
        {
            Ligne.data[0].donnee = DonneeDansListe.Libelle;
            // Stores the theme in the slot just past the visible columns, so a row leads back to
            // its record.
            Ligne.data[Columns.Count].donnee = DonneeDansListe;
        }
        
    }
}
