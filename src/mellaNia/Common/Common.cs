// The names an import file's referencier gives to the fields of a line and to the options of an import:
// the keys of Extracteur._InfoImportation.
namespace mellaNia.Common
{
    /// <summary>
    /// IModeleNew reaches ProprieteModele and ProprieteCritmod members by adding an index to the
    /// first member of each block. Each block must therefore stay contiguous and in numeric order.
    /// </summary>
    public enum ChampDImportation
    {
        qtebudget, montantbudget, Collection, Code_Fournisseur, codeClabudget,
        StockAlert, qteCdeShowroom, qteEclatShowroom, Magasin, dateCdeShowroom,
        Code_Modele, LibelleModele, LibelleCritere, Marque, Classification, Categorie1, Categorie2, Categorie3, Categorie4, Saison,
        Niveau1, Niveau2, Niveau3, Niveau4, GrilleTaille, Taille, TailleFour, Gencod, GencodBis, PCF, PA_Reel, Pv, PvHT,
        /// <summary>
        /// ProprieteModele1 + i for i from 0 to 59 runs through ProprieteModele60. A member
        /// inserted inside this block would change which field index i reads.
        /// </summary>
        ProprieteModele1, ProprieteModele2, ProprieteModele3, ProprieteModele4, ProprieteModele5, ProprieteModele6,
        ProprieteModele7, ProprieteModele8, ProprieteModele9, ProprieteModele10, ProprieteModele11, ProprieteModele12,
        ProprieteModele13, ProprieteModele14, ProprieteModele15, ProprieteModele16, ProprieteModele17, ProprieteModele18,
        ProprieteModele19, ProprieteModele20, ProprieteModele21, ProprieteModele22, ProprieteModele23, ProprieteModele24,
        ProprieteModele25, ProprieteModele26, ProprieteModele27, ProprieteModele28, ProprieteModele29, ProprieteModele30,
        ProprieteModele31, ProprieteModele32, ProprieteModele33, ProprieteModele34, ProprieteModele35, ProprieteModele36,
        ProprieteModele37, ProprieteModele38, ProprieteModele39, ProprieteModele40, ProprieteModele41, ProprieteModele42,
        ProprieteModele43, ProprieteModele44, ProprieteModele45, ProprieteModele46, ProprieteModele47, ProprieteModele48,
        ProprieteModele49, ProprieteModele50, ProprieteModele51, ProprieteModele52, ProprieteModele53, ProprieteModele54,
        ProprieteModele55, ProprieteModele56, ProprieteModele57, ProprieteModele58, ProprieteModele59, ProprieteModele60,
        /// <summary>
        /// ProprieteCritmod1 + i for i from 0 to 19 runs through ProprieteCritmod20 under the same
        /// contiguity rule.
        /// </summary>
        ProprieteCritmod1, ProprieteCritmod2, ProprieteCritmod3, ProprieteCritmod4, ProprieteCritmod5, ProprieteCritmod6,
        ProprieteCritmod7, ProprieteCritmod8, ProprieteCritmod9, ProprieteCritmod10, ProprieteCritmod11, ProprieteCritmod12,
        ProprieteCritmod13, ProprieteCritmod14, ProprieteCritmod15, ProprieteCritmod16, ProprieteCritmod17,
        ProprieteCritmod18, ProprieteCritmod19, ProprieteCritmod20
    }

    public enum OptionImportion
    {
        /// <summary>
        /// Members are referred to by these exact spellings, including CrontroleMarque and the
        /// other Crontrole names, so a rename must change every use.
        /// </summary>
        RechercheModele, CodePolaris, CodeBizarre, CrontroleMarque, CrontroleCat1, CrontroleCat2, CrontroleCat3, CrontroleCat4,
        CrontroleRFS, CrontroleNiv1, CrontroleNiv2, CrontroleNiv3, CrontroleNiv4
    }

    /// <summary>
    /// By declaration order, False has the value 0 and True has the value 1.
    /// </summary>
    public enum TBool { False, True }
}
