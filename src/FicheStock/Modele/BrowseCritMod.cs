/*
 * Lists criterion records in a grid. Nine fixed columns are followed by up to twenty user-defined
 * property columns, and which of these appear depends on the current user's parameters. colonne
 * builds the property columns and their editors. The row callback fills each row in the same order
 * as colonne, so cell index 8 + j matches the j-th enabled property. Two extra cells past the last
 * column carry the record itself and its quarantine value.
 */
using System;
using System.Collections.Generic;
using Browse;
using Listes;
using FicheStock.Modele;
using ralrifen_GestionStock.Metier.Mouvement;
using Parametre;
using AvTextBox;
using VegaControl;
using TemplateObjet.ParamsControl;
using System.Windows.Forms;
using SqlPhotosCollection;
using TypePropriete = TemplateObjet.ParamsControl.LocalComportement.TypePropriete;
using TypeUtilisation = TemplateObjet.ParamsControl.LocalComportement.TypeUtilisation;

namespace FicheStock.Modele
{
    internal class BrowseCritMod : BrowseMem<MetierModele.CritMod>
    {
        public BrowseCritMod()
        {
            AppelLigneParLigne += new TAppelLigneParLigne(BrowseCritMod_AppelLigneParLigne);
        }

        public void colonne()
        {
            IParamsValues UserParams = Parametre.Parametre.CurrentUser.Params;
            bool isMod = false;
            // isMod stays false, so every key built here uses "Crit". For example, i = 3 reads
            // "ParamsCritUsePropriete3". Only properties whose use value is not None get a column.
            for (int i = 1; i <= 20; ++i)
            {
                if (UserParams.GetInt32("Params" + (isMod == true?"Mod":"Crit") + "UsePropriete" + i.ToString()) != (int)TypePropriete.None)
                {
                    BColumnHeader bch = new BColumnHeader();

                    Columns.ListView.Columns.Add(bch);

                    bch.ListView = this;
                    bch.Text = UserParams.GetString("Params" + (isMod == true ? "Mod" : "Crit") + "NamePropriete" + i.ToString());
                    bch.Width = 90;

                    // CheckBox columns show a centred check. Table, Memo/Numerique128, Currency,
                    // Integer and ListBox columns become editable. For a newly added editor,
                    // TypeSaisie is its index in ControlSaisies, which is Count - 1 right after
                    // Add.
                    switch ((TypePropriete)UserParams.GetInt32("Params" + (isMod == true ? "Mod" : "Crit") + "TypePropriete" + i.ToString()))
                    {
                        case TypePropriete.CheckBox:
                            bch.FormatChamp = RepCommon.ColumnCasing.None;
                            bch.AutoTrie = false;
                            bch.CheckBox = true;
                            bch.ColAlign = System.Drawing.ContentAlignment.MiddleCenter;
                            bch.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
                            break;
                        case TypePropriete.Table:
                            {
                                AvRechFile arf = new AvRechFile();
                                // The enum member name is built from the index, for example
                                // "CritPropriete4". Enum.Parse throws if that member does not
                                // exist.
                                arf.TableToUse = (AvRechFile.table)Enum.Parse(typeof(AvRechFile.table), "CritPropriete" + i.ToString());
                                ControlSaisies.Add(new AvRControlSaisie(arf));
                                bch.FormatChamp = RepCommon.ColumnCasing.AllInitiaux;
                                bch.procStyle = FormatColumns;

                                bch.TypeSaisie = ControlSaisies.Count - 1;
                                bch.ColonneEdit = true;
                            }
                            break;
                        case TypePropriete.Memo:
                        case TypePropriete.Numerique128:
                            bch.FormatChamp = RepCommon.ColumnCasing.UpCase;
                            // These columns point at entry 0 of ControlSaisies instead of adding
                            // an editor of their own.
                            bch.TypeSaisie = 0;
                            bch.ColonneEdit = true;
                            break;
                        case TypePropriete.NumeriqueCurrency:
                            {
                                bch.FormatChamp = RepCommon.ColumnCasing.NumeriqueCurrency;
                                AvRControlNumerique im = new AvRControlNumerique();
                                // Both numeric editors accept -100000000 to 100000000. The
                                // currency editor keeps 2 decimals and the integer editor keeps 0.
                                im.AvNumerique.Maximum = 100000000;
                                im.AvNumerique.Minimum = -100000000;
                                im.AvNumerique.DecimalPlaces = 2;
                                ControlSaisies.Add(im);
                                bch.TypeSaisie = ControlSaisies.Count - 1;
                                bch.ColonneEdit = true;
                            }
                            break;
                        case TypePropriete.NumeriqueEntier:
                            {
                                bch.FormatChamp = RepCommon.ColumnCasing.NumeriqueEntier;
                                AvRControlNumerique im = new AvRControlNumerique();
                                im.AvNumerique.Maximum = 100000000;
                                im.AvNumerique.Minimum = -100000000;
                                im.AvNumerique.DecimalPlaces = 0;
                                ControlSaisies.Add(im);
                                bch.TypeSaisie = ControlSaisies.Count - 1;
                                bch.ColonneEdit = true;
                            }
                            break;
                        case TypePropriete.ListBox:
                            bch.FormatChamp = RepCommon.ColumnCasing.AllInitiaux;
                            bch.procStyle = FormatColumns2;

                            AvRComboBox iq = new AvRComboBox();
                            iq.Clear();
                            // The formula is split on '|', so "S|M|L" gives three choices.
                            foreach (string st in Parametre.Parametre.CurrentUser.Params.GetString("Params" + (isMod == true ? "Mod" : "Crit") + "FormulePropriete" + i.ToString()).Split('|')) iq.Add(st);

                            ControlSaisies.Add(iq);

                            bch.TypeSaisie = ControlSaisies.Count - 1;
                            bch.ColonneEdit = true;

                            break;
                        default:
                            break;
                    }
                    
                    Browse.AutoFormat.PDisplay(bch, (TypeUtilisation)UserParams.GetInt32("Params" + (isMod == true ? "Mod" : "Crit") + "UsePropriete" + i.ToString()));
                    // The for variable is shared across iterations, so a delegate that captured i
                    // would see 21 once the loop ends. The copy gives each column its own index.
                    // UserParams is re-read each time Comportement fires, so later changes to the
                    // use setting take effect.
                    int numPropriete = i;
                    bch.Comportement += delegate(object sender, EventArgs e)
                    {
                        Browse.AutoFormat.PDisplay(bch, (TypeUtilisation)UserParams.GetInt32("Params" + (isMod == true ? "Mod" : "Crit") + "UsePropriete" + numPropriete.ToString()));
                    };
                }
            }
        }

        public string FormatColumns2(IParamsValues UserParams, RepCommon.IDonneeTransform IDonneeTransform, object[] Reader)
        {
            // The null-conditional call passes null for a null cell, and any cell type is accepted
            // through ToString.
            return TemplateObjet.API.FormatString.Style(Reader[0]?.ToString());
        }

        public string FormatColumns(IParamsValues UserParams, RepCommon.IDonneeTransform IDonneeTransform, object[] Reader)
        {
            // The cast requires Reader[0] to be a string or null. Any other type throws
            // InvalidCastException.
            return TemplateObjet.API.FormatString.Style((string)Reader[0]);
        }

        void BrowseCritMod_AppelLigneParLigne(List<MetierModele.CritMod> Liste, MetierModele.CritMod DonneeDansListe, BListViewItem Ligne)
        {
            Ligne.data[0].donnee = DonneeDansListe.Libelle;
            Ligne.data[1].donnee = DonneeDansListe.GetNiveau(1);
            Ligne.data[2].donnee = DonneeDansListe.GetNiveau(2);
            Ligne.data[3].donnee = DonneeDansListe.GetNiveau(3);
            Ligne.data[4].donnee = DonneeDansListe.GetNiveau(4);
            Ligne.data[5].donnee = DonneeDansListe.GetCollection();
            Ligne.data[6].donnee = DonneeDansListe.GetSaison();
            Ligne.data[7].donnee = DonneeDansListe.Pm;
            if (DonneeDansListe.Pm == true) Ligne.data[7].Check = CheckState.Checked;
            else Ligne.data[7].Check = CheckState.Unchecked;
            Ligne.data[8].donnee = DonneeDansListe.Zonage;

            // j counts only enabled properties, matching the order in which colonne added columns.
            // If only properties 2 and 5 are enabled, they land in data[9] and data[10].
            for (byte i = 1, j = 1; i <= 20; ++i)
            {
                if (Parametre.Parametre.CurrentUser.Params.GetInt32("ParamsCritUsePropriete" + i.ToString()) != (int)TypePropriete.None)
                {
                    switch ((TypePropriete)Parametre.Parametre.CurrentUser.Params.GetInt32("ParamsCritTypePropriete" + i.ToString()))
                    {
                        case TypePropriete.CheckBox:
                            // Only the stored text "1" checks the box. Any other value, including
                            // null, unchecks it.
                            if (DonneeDansListe.GetCritPropriete(i) == "1") Ligne.data[8 + j].Check = CheckState.Checked;
                            else Ligne.data[8 + j].Check = CheckState.Unchecked;
                            break;
                        case TypePropriete.Table:
                            string st = DonneeDansListe.GetCritPropriete(i);
                            // Table cells hold the same value twice, as a two-element array.
                            Ligne.data[8 + j].donnee = new object[] {st, st};
                            break;
                        default:
                            Ligne.data[8 + j].donnee = DonneeDansListe.GetCritPropriete(i);
                            break;
                    }
                   
                    j++;
                }
            }

            // These two slots lie past the visible columns: the record itself, then Quarantaine
            // converted to its integer value as text.
            Ligne.data[Columns.Count].donnee = DonneeDansListe;
            Ligne.data[Columns.Count + 1].donnee = ((int)DonneeDansListe.Quarantaine).ToString();
        }
    }
}
