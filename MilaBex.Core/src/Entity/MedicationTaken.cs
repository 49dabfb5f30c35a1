/*
 * Carries the data of one medication-taken entry as a plain mutable object: private fields, each
 * exposed through a pass-through get/set property, plus two read-only properties that are
 * recomputed from those fields on every read. DisplayDoseUnit turns the stored DoseUnit key into a
 * display label. It picks the label set by the static GeneralDeclaration.CurrentAppCulture, uses
 * English labels for any culture it does not match, and returns an empty string for any key it
 * does not know. MedicationTakenTimeString formats MedicationTakenTime with a pattern from
 * GeneralMethods.TimeFormat and GeneralDeclaration.englishCultureInfo. No call order is required.
 * The only outside state read is those static GeneralDeclaration and GeneralMethods members.
 */
using System;

namespace MilaBex.Core.Entity
{
    /// <summary>
    /// Declares no constructor, so instances come from the default parameterless constructor C#
    /// provides, and every field starts at its type default. That means 0 for ints, decimals and
    /// the revision, false for every bool, null for strings and nullable dates, and
    /// DateTime.MinValue for the two non-nullable dates. Callers must set whatever they rely on. No
    /// setter validates, trims or cross-checks a value. The class declares no interface and raises
    /// no change event, so a view bound to it only sees a new value when it reads the property
    /// again.
    /// </summary>
    public class MedicationTaken
    {        
        /// <summary>
        /// Identifier of this entry, exposed as MedicationTakenId. Nothing in the class assigns it,
        /// so a freshly created instance reports 0 until a caller sets it, and that default cannot
        /// be told apart from an explicitly stored 0.
        /// </summary>
        private int _MedicationTakenId;
        /// <summary>
        /// Patient number for the entry, exposed as PatientId. It defaults to 0 and is never
        /// compared with or looked up against any other record here, so a wrong or missing number
        /// is stored without complaint.
        /// </summary>
        private int _PatientId;
        /// <summary>
        /// Medication number, kept independently of _MedicationName. Setting one does not update
        /// the other, so the id and the name can disagree if a caller changes only one of them.
        /// </summary>
        private int _MedicationId;
        /// <summary>
        /// Date of the entry as a non-nullable DateTime, so an unset value reads as
        /// DateTime.MinValue rather than null. Code that needs to know whether a date was ever
        /// given must compare against that default itself.
        /// </summary>
        private DateTime _MedicationTakenDate;
        /// <summary>
        /// Time of the entry, held in its own DateTime separate from _MedicationTakenDate. Nothing
        /// here combines the two or keeps their date parts in step. MedicationTakenTimeString
        /// formats only this field, never the date field.
        /// </summary>
        private DateTime _MedicationTakenTime;
        /// <summary>
        /// Free-text medication name, null until set. No member of this class derives anything from
        /// it or checks it against _MedicationId.
        /// </summary>
        private string _MedicationName;
        /// <summary>
        /// Numeric strength as a decimal, 0 by default, with no range check, so negative or zero
        /// values are kept as given. Its unit sits in _StrengthUnit as plain text and, unlike the
        /// dose unit, has no display mapping.
        /// </summary>
        private decimal _Strength;
        /// <summary>
        /// Unit text for _Strength, returned exactly as stored. There is no culture-dependent
        /// counterpart like DisplayDoseUnit for it, so whatever language it was saved in is what
        /// callers get back.
        /// </summary>
        private string _StrengthUnit;
        /// <summary>
        /// Amount per intake as a decimal, 0 by default. The setter accepts any value, including
        /// negatives. Nothing here converts it between units or joins it with the unit label, so
        /// pairing number and unit for display is up to the caller.
        /// </summary>
        private decimal _Dose;
        /// <summary>
        /// Holds a dose-unit key such as "Tablets" or "Milligrams", not a display label.
        /// DisplayDoseUnit reads it on every get and compares it by exact, case-sensitive string
        /// equality, so the stored spelling must match one of the listed keys to get a label.
        /// </summary>
        private string _DoseUnit;
        /// <summary>
        /// Route of intake as free text, held and returned unchanged. No list of allowed values is
        /// enforced, and no member here parses it.
        /// </summary>
        private string _HowTaken;
        /// <summary>
        /// Frequency kept as free text rather than a number or interval, so nothing in this class
        /// can schedule or count intakes from it.
        /// </summary>
        private string _HowOftenTaken;
        /// <summary>
        /// Reason text, null until set. It is never read by any other member here.
        /// </summary>
        private string _ReasonForTaking;
        /// <summary>
        /// Free-form note, stored and returned as given. No length limit or trimming is applied by
        /// this class.
        /// </summary>
        private string _Note;
        /// <summary>
        /// Nullable creation time, null by default. Nothing in the class stamps it, so whichever
        /// caller saves the entry decides when, and whether, it gets a value.
        /// </summary>
        private DateTime? _CreatedDate;
        /// <summary>
        /// Nullable time of the last update, likewise left to callers. Setting other properties
        /// does not touch it, so it only changes when UpdatedDate is assigned directly.
        /// </summary>
        private DateTime? _UpdatedDate;
        /// <summary>
        /// Revision counter, 0 by default. No setter here increments it when other fields change,
        /// so it moves only when a caller assigns Revision.
        /// </summary>
        private int _Revision;
        /// <summary>
        /// Backs the DeletedDate property, whose name differs from this field's. Look for
        /// DeletedDate, not DeleteDate, when searching for the public member.
        /// </summary>
        private DateTime? _DeleteDate;
        /// <summary>
        /// Backs IsDeleted. It is a separate flag from _DeleteDate, and nothing here sets one when
        /// the other changes. A caller marking an entry deleted must set both if both are used
        /// downstream.
        /// </summary>
        private bool _IsDeletd;
        /// <summary>
        /// Nullable time exposed as GlobalTime, null by default. It is stored and returned as
        /// given, with no time-zone or kind conversion in this class.
        /// </summary>
        private DateTime? _GlobalTime;
        /// <summary>
        /// Flag exposed as IsNewRecord, false by default. A new instance therefore does not report
        /// itself as new unless a caller sets it to true.
        /// </summary>
        private bool _IsNewRecord;
        /// <summary>
        /// Source text for the entry, null until set. It is kept apart from _UpdatedSource and
        /// _MedicationSource, and no member here reads it.
        /// </summary>
        private string _Source;
        /// <summary>
        /// Source text for the latest update, held next to _Source so both can be kept. Nothing
        /// here copies one into the other when an update happens.
        /// </summary>
        private string _UpdatedSource;
        /// <summary>
        /// Flag exposed as CheckAll, false by default. No member of this class reads it, so its
        /// meaning lies entirely with the callers that set and read it.
        /// </summary>
        private bool _CheckAll;
        /// <summary>
        /// Source text tied to the medication, distinct from _Source and _UpdatedSource. All three
        /// are plain strings with no link or fallback between them.
        /// </summary>
        private string _MedicationSource;
                
        /// <summary>
        /// This property and the plain ones after it are pass-throughs: get returns the field and
        /// set stores the value as given. There is no validation, no null replacement and no side
        /// effect on any other field.
        /// </summary>
        public int MedicationTakenId { get => _MedicationTakenId; set => _MedicationTakenId = value; }
        /// <summary>
        /// Stores any int, including 0 or negatives. It is never used by the derived properties.
        /// </summary>
        public int PatientId { get => _PatientId; set => _PatientId = value; }
        /// <summary>
        /// Changing this id does not refresh MedicationName or any other field; the caller keeps
        /// them consistent.
        /// </summary>
        public int MedicationId { get => _MedicationId; set => _MedicationId = value; }
        /// <summary>
        /// Setting the date leaves MedicationTakenTime untouched, because the two are written and
        /// read separately.
        /// </summary>
        public DateTime MedicationTakenDate { get => _MedicationTakenDate; set => _MedicationTakenDate = value; }
        /// <summary>
        /// Feeds MedicationTakenTimeString. A new value shows up there on the next read, because
        /// that string is rebuilt on every get rather than cached.
        /// </summary>
        public DateTime MedicationTakenTime { get => _MedicationTakenTime; set => _MedicationTakenTime = value; }
        /// <summary>
        /// Read-only and rebuilt on every read. It gets the pattern from
        /// GeneralMethods.TimeFormat() and passes GeneralDeclaration.englishCultureInfo as the
        /// culture instead of CurrentAppCulture, so changing the app language does not alter it
        /// through the culture argument. Only MedicationTakenTime is formatted, and whether any
        /// date part appears depends on the pattern returned. With no setter, a binding can show
        /// this text but never write it back.
        /// </summary>
        public string MedicationTakenTimeString { get => MedicationTakenTime.ToString(GeneralMethods.TimeFormat(), GeneralDeclaration.englishCultureInfo); }
        /// <summary>
        /// Name text as stored, not checked against MedicationId.
        /// </summary>
        public string MedicationName { get => _MedicationName; set => _MedicationName = value; }
        /// <summary>
        /// Keeps full decimal precision; no member here rounds or formats it for display.
        /// </summary>
        public decimal Strength { get => _Strength; set => _Strength = value; }
        /// <summary>
        /// Unit text for Strength, returned exactly as stored with no culture mapping.
        /// </summary>
        public string StrengthUnit { get => _StrengthUnit; set => _StrengthUnit = value; }
        /// <summary>
        /// Dose value only. A caller showing it next to DisplayDoseUnit joins the two itself, since
        /// no member here builds a combined string.
        /// </summary>
        public decimal Dose { get => _Dose; set => _Dose = value; }
        /// <summary>
        /// Setting this changes what DisplayDoseUnit returns on its next read. The key is stored as
        /// given, so a value outside the known keys is kept but then displays as an empty string in
        /// every culture.
        /// </summary>
        public string DoseUnit { get => _DoseUnit; set => _DoseUnit = value; }

        /// <summary>
        /// Read-only label for DoseUnit in the app's current language. It picks a branch by
        /// comparing GeneralDeclaration.CurrentAppCulture with each per-culture value in turn.
        /// Within that branch it compares DoseUnit with the same 27 keys in the same order and
        /// returns the matching label. Example: German current and DoseUnit "Teaspoons". Three
        /// culture tests fail and the fourth matches. Then 25 key tests fail and the 26th returns
        /// "Teelöffel (TL)".
        /// </summary>
        public string DisplayDoseUnit 
        { 
            // Nothing is cached: every read re-evaluates both the culture and the key, so a change
            // to CurrentAppCulture or DoseUnit shows up at once. A single read costs at most 21
            // culture comparisons plus 27 key comparisons.
            get 
            {
                // Culture branches are tested top to bottom and the first that compares equal
                // wins. A culture matching none of the 21 listed values falls through to the final
                // English branch, not to an empty result.
                if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.bulgarianCulture)
                {
                    // Keys are matched with string ==, which is exact and case-sensitive, so
                    // "Tablets" matches but "tablets" or " Tablets" does not. A null DoseUnit
                    // equals none of the literals, so it passes every test and reaches the final
                    // else, returning "" instead of throwing. Any unknown key ends the same way in
                    // every branch.
                    if (DoseUnit == "Applicatorfuls")
                        return "Апликаторът е пълен";
                    else if (DoseUnit == "Bags")
                        return "Торби";
                    else if (DoseUnit == "Bars")
                        return "Бар";
                    else if (DoseUnit == "Capsules")
                        return "Капсули";
                    else if (DoseUnit == "Doses")
                        return "Доза";
                    else if (DoseUnit == "Dropperfuls")
                        return "Пълна кутия за медикаменти";
                    else if (DoseUnit == "Drops")
                        return "Капки";
                    else if (DoseUnit == "Grams")
                        return "Грам (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Инхалации";
                    else if (DoseUnit == "Lozenges")
                        return "Таблети за смучене";
                    else if (DoseUnit == "Micrograms")
                        return "Микрограма (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Милиграм (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Милилитър (ml)";
                    else if (DoseUnit == "Packets")
                        return "Пакети";
                    else if (DoseUnit == "Pads")
                        return "Подложки";
                    else if (DoseUnit == "Patches")
                        return "Пластир";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Дръпвания";
                    else if (DoseUnit == "Scoops")
                        return "Шпатула";
                    else if (DoseUnit == "Shots")
                        return "Пулверизатор";
                    else if (DoseUnit == "Sprays")
                        return "Спрей";
                    else if (DoseUnit == "Suppositories")
                        return "Супозитории";
                    else if (DoseUnit == "Syringe")
                        return "Спринцовка";
                    else if (DoseUnit == "Tablets")
                        return "Таблети";
                    else if (DoseUnit == "Tablespoons")
                        return "Супена лъжица (СЛ)";
                    else if (DoseUnit == "Teaspoons")
                        return "Чаена лъжица (TL)";
                    else if (DoseUnit == "Units")
                        return "Единици (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.czechCulture)
                {
                    // Czech table. DosePer maps to a bare "%", and metric units keep their symbol
                    // in parentheses; for example "Milligrams" gives "Miligram (mg)". Tablespoons
                    // and Teaspoons carry local abbreviations, so "Teaspoons" returns "Čajová
                    // lžička (ČL)".
                    if (DoseUnit == "Applicatorfuls")
                        return "Aplikátor plný";
                    else if (DoseUnit == "Bags")
                        return "Sáčky";
                    else if (DoseUnit == "Bars")
                        return "Tyčinka";
                    else if (DoseUnit == "Capsules")
                        return "Tobolky";
                    else if (DoseUnit == "Doses")
                        return "Dávkování";
                    else if (DoseUnit == "Dropperfuls")
                        return "Plný zásobník";
                    else if (DoseUnit == "Drops")
                        return "Kapky";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalace";
                    else if (DoseUnit == "Lozenges")
                        return "Cucací tablety";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Miligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Mililitr (ml)";
                    else if (DoseUnit == "Packets")
                        return "Balíčky";
                    else if (DoseUnit == "Pads")
                        return "Pady";
                    else if (DoseUnit == "Patches")
                        return "Náplast";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Tahy";
                    else if (DoseUnit == "Scoops")
                        return "Špachtle";
                    else if (DoseUnit == "Shots")
                        return "Střik";
                    else if (DoseUnit == "Sprays")
                        return "Sprej";
                    else if (DoseUnit == "Suppositories")
                        return "Čípky";
                    else if (DoseUnit == "Syringe")
                        return "Injekční stříkačka";
                    else if (DoseUnit == "Tablets")
                        return "Tablety";
                    else if (DoseUnit == "Tablespoons")
                        return "Polévková lžíce (PL)";
                    else if (DoseUnit == "Teaspoons")
                        return "Čajová lžička (ČL)";
                    else if (DoseUnit == "Units")
                        return "Jednotky (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.danishCulture)
                {
                    // Danish table. Shots and Syringe both return "Sprøjte", so this label cannot
                    // be mapped back to a single key. Code that needs the unit should keep using
                    // DoseUnit, not the displayed text. DosePer here is a bare "%".
                    if (DoseUnit == "Applicatorfuls")
                        return "Applikator fuld";
                    else if (DoseUnit == "Bags")
                        return "Poser";
                    else if (DoseUnit == "Bars")
                        return "Slå";
                    else if (DoseUnit == "Capsules")
                        return "Kapsler";
                    else if (DoseUnit == "Doses")
                        return "Dosis";
                    else if (DoseUnit == "Dropperfuls")
                        return "En fuld beholder";
                    else if (DoseUnit == "Drops")
                        return "Dråber";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Indåndinger";
                    else if (DoseUnit == "Lozenges")
                        return "Sugetabletter";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Milliliter (ml)";
                    else if (DoseUnit == "Packets")
                        return "Pakke";
                    else if (DoseUnit == "Pads")
                        return "Puder";
                    else if (DoseUnit == "Patches")
                        return "Plaster";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Egenskaber";
                    else if (DoseUnit == "Scoops")
                        return "Spatel";
                    else if (DoseUnit == "Shots")
                        return "Sprøjte";
                    else if (DoseUnit == "Sprays")
                        return "Spray";
                    else if (DoseUnit == "Suppositories")
                        return "Stikpille";
                    else if (DoseUnit == "Syringe")
                        return "Sprøjte";
                    else if (DoseUnit == "Tablets")
                        return "Tabletter";
                    else if (DoseUnit == "Tablespoons")
                        return "Spiseske (SK)";
                    else if (DoseUnit == "Teaspoons")
                        return "Teske (TS)";
                    else if (DoseUnit == "Units")
                        return "Enheder (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.germanCulture)
                {
                    // German table. Applicatorfuls and Pads return the key text unchanged, the
                    // same strings the English fallback returns. Seeing either on screen therefore
                    // does not show whether the German branch or the fallback was used. DosePer
                    // maps to a bare "%".
                    if (DoseUnit == "Applicatorfuls")
                        return "Applicatorfuls";
                    else if (DoseUnit == "Bags")
                        return "Tüten";
                    else if (DoseUnit == "Bars")
                        return "Riegel";
                    else if (DoseUnit == "Capsules")
                        return "Kapseln";
                    else if (DoseUnit == "Doses")
                        return "Dosis";
                    else if (DoseUnit == "Dropperfuls")
                        return "Ein Spender voll";
                    else if (DoseUnit == "Drops")
                        return "Tropfen";
                    else if (DoseUnit == "Grams")
                        return "Gramm (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalationen";
                    else if (DoseUnit == "Lozenges")
                        return "Lutschtabletten";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogramm (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligramm (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Milliliter (ml)";
                    else if (DoseUnit == "Packets")
                        return "Pakete";
                    else if (DoseUnit == "Pads")
                        return "Pads";
                    else if (DoseUnit == "Patches")
                        return "Pflaster";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Züge";
                    else if (DoseUnit == "Scoops")
                        return "Spatel";
                    else if (DoseUnit == "Shots")
                        return "Spritzer";
                    else if (DoseUnit == "Sprays")
                        return "Spray";
                    else if (DoseUnit == "Suppositories")
                        return "Zäpfchen";
                    else if (DoseUnit == "Syringe")
                        return "Spritze";
                    else if (DoseUnit == "Tablets")
                        return "Tabletten";
                    else if (DoseUnit == "Tablespoons")
                        return "Esslöffel (EL)";
                    else if (DoseUnit == "Teaspoons")
                        return "Teelöffel (TL)";
                    else if (DoseUnit == "Units")
                        return "Einheiten (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.greekCulture)
                {
                    // Greek table. Inhalations and Puffs share one label, and so do Doses and
                    // Shots, so two different stored keys can look identical on screen. Metric
                    // units keep a symbol in parentheses, for example "Grams" gives "Γραμμάρια
                    // (g)".
                    if (DoseUnit == "Applicatorfuls")
                        return "Ο εφαρμογέας είναι πλήρης";
                    else if (DoseUnit == "Bags")
                        return "Σακούλες";
                    else if (DoseUnit == "Bars")
                        return "Μπάρα";
                    else if (DoseUnit == "Capsules")
                        return "Κάψουλες";
                    else if (DoseUnit == "Doses")
                        return "Δόση";
                    else if (DoseUnit == "Dropperfuls")
                        return "Ένας διανομέας είναι πλήρης";
                    else if (DoseUnit == "Drops")
                        return "Σταγόνες";
                    else if (DoseUnit == "Grams")
                        return "Γραμμάρια (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Εισπνοές";
                    else if (DoseUnit == "Lozenges")
                        return "Παστίλιες";
                    else if (DoseUnit == "Micrograms")
                        return "Μικρογραμμάριο (μg)";
                    else if (DoseUnit == "Milligrams")
                        return "Χιλιοστόγραμμα (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Χιλιοστόλιτρα (ml)";
                    else if (DoseUnit == "Packets")
                        return "Πακέτα";
                    else if (DoseUnit == "Pads")
                        return "Επιθέματα";
                    else if (DoseUnit == "Patches")
                        return "Αυτοκόλλητο επίθεμα";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Εισπνοές";
                    else if (DoseUnit == "Scoops")
                        return "Σπάτουλα δοσολόγησης";
                    else if (DoseUnit == "Shots")
                        return "Δόση";
                    else if (DoseUnit == "Sprays")
                        return "Σπρέι";
                    else if (DoseUnit == "Suppositories")
                        return "Υπόθετο";
                    else if (DoseUnit == "Syringe")
                        return "Σύριγγα";
                    else if (DoseUnit == "Tablets")
                        return "Χάπια";
                    else if (DoseUnit == "Tablespoons")
                        return "Κουταλιά φαγητού (κ.φ.)";
                    else if (DoseUnit == "Teaspoons")
                        return "Κουταλιά του γλυκού (κ.γ.)";
                    else if (DoseUnit == "Units")
                        return "Μονάδες (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.spanishCulture)
                {
                    // Spanish table. Unlike most other tables, DosePer returns a spelled-out "Por
                    // ciento (%)" instead of a bare "%". Micrograms uses "(mcg)" rather than
                    // "(µg)", the same style the English fallback uses.
                    if (DoseUnit == "Applicatorfuls")
                        return "Aplicador";
                    else if (DoseUnit == "Bags")
                        return "Bolsas";
                    else if (DoseUnit == "Bars")
                        return "Barras";
                    else if (DoseUnit == "Capsules")
                        return "Capsula";
                    else if (DoseUnit == "Doses")
                        return "Dosis";
                    else if (DoseUnit == "Dropperfuls")
                        return "Goteros";
                    else if (DoseUnit == "Drops")
                        return "Gotas";
                    else if (DoseUnit == "Grams")
                        return "Gramos (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalaciones";
                    else if (DoseUnit == "Lozenges")
                        return "Pastillas";
                    else if (DoseUnit == "Micrograms")
                        return "Microgramos (mcg)";
                    else if (DoseUnit == "Milligrams")
                        return "Miligramos (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Mililitro (ml)";
                    else if (DoseUnit == "Packets")
                        return "Paquetes";
                    else if (DoseUnit == "Pads")
                        return "Almohadillas";
                    else if (DoseUnit == "Patches")
                        return "Parches";
                    else if (DoseUnit == "DosePer")
                        return "Por ciento (%)";
                    else if (DoseUnit == "Puffs")
                        return "Soplos";
                    else if (DoseUnit == "Scoops")
                        return "Cucharadas";
                    else if (DoseUnit == "Shots")
                        return "Vacunas";
                    else if (DoseUnit == "Sprays")
                        return "Aerosoles";
                    else if (DoseUnit == "Suppositories")
                        return "Supositorios";
                    else if (DoseUnit == "Syringe")
                        return "Jeringa";
                    else if (DoseUnit == "Tablets")
                        return "Tabletas";
                    else if (DoseUnit == "Tablespoons")
                        return "Cucharada (cda)";
                    else if (DoseUnit == "Teaspoons")
                        return "Cucharadita (ctda)";
                    else if (DoseUnit == "Units")
                        return "Unidades (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.finnishCulture)
                {
                    // Finnish table. DosePer is a bare "%" and each metric unit keeps its symbol
                    // in parentheses; for example "Milliliters" gives "Millilitra (ml)".
                    // Tablespoons and Teaspoons carry the abbreviations "(RL)" and "(TL)".
                    if (DoseUnit == "Applicatorfuls")
                        return "Applikaattori täynnä";
                    else if (DoseUnit == "Bags")
                        return "Pussit";
                    else if (DoseUnit == "Bars")
                        return "Patukka";
                    else if (DoseUnit == "Capsules")
                        return "Kapselit";
                    else if (DoseUnit == "Doses")
                        return "Annos";
                    else if (DoseUnit == "Dropperfuls")
                        return "Yksi annostelijallinen";
                    else if (DoseUnit == "Drops")
                        return "Tipat";
                    else if (DoseUnit == "Grams")
                        return "Grammaa (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalaatiot";
                    else if (DoseUnit == "Lozenges")
                        return "Imeskelytabletit";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogramma (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligramma (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Millilitra (ml)";
                    else if (DoseUnit == "Packets")
                        return "Paketit";
                    else if (DoseUnit == "Pads")
                        return "Padit";
                    else if (DoseUnit == "Patches")
                        return "Laastari";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Imaisut";
                    else if (DoseUnit == "Scoops")
                        return "Lasta";
                    else if (DoseUnit == "Shots")
                        return "Roiske";
                    else if (DoseUnit == "Sprays")
                        return "Suihke";
                    else if (DoseUnit == "Suppositories")
                        return "Peräpuikko";
                    else if (DoseUnit == "Syringe")
                        return "Ruiske";
                    else if (DoseUnit == "Tablets")
                        return "Tabletit";
                    else if (DoseUnit == "Tablespoons")
                        return "Ruokalusikka (RL)";
                    else if (DoseUnit == "Teaspoons")
                        return "Teelusikka (TL)";
                    else if (DoseUnit == "Units")
                        return "Yksiköt (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.frenchCulture)
                {
                    // French table. DosePer is spelled out as "Pourcentage (%)" and Micrograms
                    // uses "(mcg)". Tablespoons and Teaspoons have no abbreviation in parentheses,
                    // unlike most other tables.
                    if (DoseUnit == "Applicatorfuls")
                        return "Applicateur";
                    else if (DoseUnit == "Bags")
                        return "Sacs";
                    else if (DoseUnit == "Bars")
                        return "Loquet";
                    else if (DoseUnit == "Capsules")
                        return "Capsules";
                    else if (DoseUnit == "Doses")
                        return "Posologie";
                    else if (DoseUnit == "Dropperfuls")
                        return "Compte-gouttes";
                    else if (DoseUnit == "Drops")
                        return "Gouttes";
                    else if (DoseUnit == "Grams")
                        return "Grammes (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalations";
                    else if (DoseUnit == "Lozenges")
                        return "Pastilles";
                    else if (DoseUnit == "Micrograms")
                        return "Microgrammes (mcg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligrammes (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Millilitres (ml)";
                    else if (DoseUnit == "Packets")
                        return "Paquets";
                    else if (DoseUnit == "Pads")
                        return "Tapis";
                    else if (DoseUnit == "Patches")
                        return "Pansement";
                    else if (DoseUnit == "DosePer")
                        return "Pourcentage (%)";
                    else if (DoseUnit == "Puffs")
                        return "Bouffées";
                    else if (DoseUnit == "Scoops")
                        return "Cuillère";
                    else if (DoseUnit == "Shots")
                        return "Coups";
                    else if (DoseUnit == "Sprays")
                        return "Spray";
                    else if (DoseUnit == "Suppositories")
                        return "Suppositoires";
                    else if (DoseUnit == "Syringe")
                        return "Seringue";
                    else if (DoseUnit == "Tablets")
                        return "Comprimés";
                    else if (DoseUnit == "Tablespoons")
                        return "Cuillérée à soupe";
                    else if (DoseUnit == "Teaspoons")
                        return "Cuillère à café";
                    else if (DoseUnit == "Units")
                        return "Unités (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.frenchbelgiumCulture)
                {
                    // Tested as its own culture, after plain French, yet every label matches the
                    // French table entry for entry. A change to one of the two tables does not
                    // reach the other, so both must be edited to stay identical.
                    if (DoseUnit == "Applicatorfuls")
                        return "Applicateur";
                    else if (DoseUnit == "Bags")
                        return "Sacs";
                    else if (DoseUnit == "Bars")
                        return "Loquet";
                    else if (DoseUnit == "Capsules")
                        return "Capsules";
                    else if (DoseUnit == "Doses")
                        return "Posologie";
                    else if (DoseUnit == "Dropperfuls")
                        return "Compte-gouttes";
                    else if (DoseUnit == "Drops")
                        return "Gouttes";
                    else if (DoseUnit == "Grams")
                        return "Grammes (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalations";
                    else if (DoseUnit == "Lozenges")
                        return "Pastilles";
                    else if (DoseUnit == "Micrograms")
                        return "Microgrammes (mcg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligrammes (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Millilitres (ml)";
                    else if (DoseUnit == "Packets")
                        return "Paquets";
                    else if (DoseUnit == "Pads")
                        return "Tapis";
                    else if (DoseUnit == "Patches")
                        return "Pansement";
                    else if (DoseUnit == "DosePer")
                        return "Pourcentage (%)";
                    else if (DoseUnit == "Puffs")
                        return "Bouffées";
                    else if (DoseUnit == "Scoops")
                        return "Cuillère";
                    else if (DoseUnit == "Shots")
                        return "Coups";
                    else if (DoseUnit == "Sprays")
                        return "Spray";
                    else if (DoseUnit == "Suppositories")
                        return "Suppositoires";
                    else if (DoseUnit == "Syringe")
                        return "Seringue";
                    else if (DoseUnit == "Tablets")
                        return "Comprimés";
                    else if (DoseUnit == "Tablespoons")
                        return "Cuillérée à soupe";
                    else if (DoseUnit == "Teaspoons")
                        return "Cuillère à café";
                    else if (DoseUnit == "Units")
                        return "Unités (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.croatianCulture)
                {
                    // Croatian table. DosePer is a bare "%" and the spoon units carry
                    // abbreviations in parentheses; for example "Tablespoons" gives "Žlica (EL)".
                    // Each of the 27 keys has a distinct label here.
                    if (DoseUnit == "Applicatorfuls")
                        return "Aplikator pun";
                    else if (DoseUnit == "Bags")
                        return "Vrećice";
                    else if (DoseUnit == "Bars")
                        return "Zasun";
                    else if (DoseUnit == "Capsules")
                        return "Kapsule";
                    else if (DoseUnit == "Doses")
                        return "Doza";
                    else if (DoseUnit == "Dropperfuls")
                        return "Posuda za doziranje puna";
                    else if (DoseUnit == "Drops")
                        return "Kapi";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalacije";
                    else if (DoseUnit == "Lozenges")
                        return "Tablete za lizanje";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Miligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Mililitar (ml)";
                    else if (DoseUnit == "Packets")
                        return "Paketi";
                    else if (DoseUnit == "Pads")
                        return "Komprese";
                    else if (DoseUnit == "Patches")
                        return "Flaster";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Utori";
                    else if (DoseUnit == "Scoops")
                        return "Lopatica";
                    else if (DoseUnit == "Shots")
                        return "Štrcaj";
                    else if (DoseUnit == "Sprays")
                        return "Sprej";
                    else if (DoseUnit == "Suppositories")
                        return "Čepić";
                    else if (DoseUnit == "Syringe")
                        return "Šprica";
                    else if (DoseUnit == "Tablets")
                        return "Tablete";
                    else if (DoseUnit == "Tablespoons")
                        return "Žlica (EL)";
                    else if (DoseUnit == "Teaspoons")
                        return "Čajna žlica (TL)";
                    else if (DoseUnit == "Units")
                        return "Jedinice (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.hungarianCulture)
                {
                    // Hungarian table. As in every branch, a DoseUnit outside the listed keys
                    // reaches the final else and gives an empty string. A caller therefore cannot
                    // tell an unknown key from a null one by looking at the label.
                    if (DoseUnit == "Applicatorfuls")
                        return "A szőrtelenítő fej tele van";
                    else if (DoseUnit == "Bags")
                        return "Zacskók";
                    else if (DoseUnit == "Bars")
                        return "Rúd";
                    else if (DoseUnit == "Capsules")
                        return "Kapszulák";
                    else if (DoseUnit == "Doses")
                        return "Adag";
                    else if (DoseUnit == "Dropperfuls")
                        return "Egy adagoló tele van";
                    else if (DoseUnit == "Drops")
                        return "Cseppek";
                    else if (DoseUnit == "Grams")
                        return "Gramm (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalálások";
                    else if (DoseUnit == "Lozenges")
                        return "Szopogató tabletták";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogramm (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligramm (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Milliliter (ml)";
                    else if (DoseUnit == "Packets")
                        return "Csomagok";
                    else if (DoseUnit == "Pads")
                        return "Párnák";
                    else if (DoseUnit == "Patches")
                        return "Tapasz";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Húzások";
                    else if (DoseUnit == "Scoops")
                        return "Spatula";
                    else if (DoseUnit == "Shots")
                        return "Fiola";
                    else if (DoseUnit == "Sprays")
                        return "Spray";
                    else if (DoseUnit == "Suppositories")
                        return "Csapocska";
                    else if (DoseUnit == "Syringe")
                        return "Fecskendő";
                    else if (DoseUnit == "Tablets")
                        return "Tabletták";
                    else if (DoseUnit == "Tablespoons")
                        return "Evőkanál (EK)";
                    else if (DoseUnit == "Teaspoons")
                        return "Teáskanál (TK)";
                    else if (DoseUnit == "Units")
                        return "Egységek (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.italianCulture)
                {
                    // Italian table. DosePer is spelled out as "Percento (%)" and Micrograms uses
                    // "(mcg)". The spoon units carry no abbreviation, for example "Teaspoons"
                    // gives "Cucchiaini da tè".
                    if (DoseUnit == "Applicatorfuls")
                        return "Applicatori";
                    else if (DoseUnit == "Bags")
                        return "Bustine";
                    else if (DoseUnit == "Bars")
                        return "Barrette";
                    else if (DoseUnit == "Capsules")
                        return "Capsule";
                    else if (DoseUnit == "Doses")
                        return "Dosi";
                    else if (DoseUnit == "Dropperfuls")
                        return "Contagocce";
                    else if (DoseUnit == "Drops")
                        return "Gocce";
                    else if (DoseUnit == "Grams")
                        return "Grammi (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inalazioni";
                    else if (DoseUnit == "Lozenges")
                        return "Pastiglie";
                    else if (DoseUnit == "Micrograms")
                        return "Microgrammi (mcg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligrammi (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Millilitri (ml)";
                    else if (DoseUnit == "Packets")
                        return "Confezioni";
                    else if (DoseUnit == "Pads")
                        return "Tamponi";
                    else if (DoseUnit == "Patches")
                        return "Cerotti";
                    else if (DoseUnit == "DosePer")
                        return "Percento (%)";
                    else if (DoseUnit == "Puffs")
                        return "Pressioni";
                    else if (DoseUnit == "Scoops")
                        return "Cucchiaini dosatori";
                    else if (DoseUnit == "Shots")
                        return "Iniezioni";
                    else if (DoseUnit == "Sprays")
                        return "Spruzzi";
                    else if (DoseUnit == "Suppositories")
                        return "Supposte";
                    else if (DoseUnit == "Syringe")
                        return "Siringa";
                    else if (DoseUnit == "Tablets")
                        return "Compresse";
                    else if (DoseUnit == "Tablespoons")
                        return "Cucchiai da tavola";
                    else if (DoseUnit == "Teaspoons")
                        return "Cucchiaini da tè";
                    else if (DoseUnit == "Units")
                        return "Unità (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.dutchCulture)
                {
                    // Dutch table. Shots and Syringe both return "Spuit", so this label does not
                    // identify the key on its own. DosePer is a bare "%", and "Tablespoons" gives
                    // "Eetlepel (el)".
                    if (DoseUnit == "Applicatorfuls")
                        return "Een applicator vol";
                    else if (DoseUnit == "Bags")
                        return "Zakjes";
                    else if (DoseUnit == "Bars")
                        return "Reep";
                    else if (DoseUnit == "Capsules")
                        return "Capsules";
                    else if (DoseUnit == "Doses")
                        return "Dosis";
                    else if (DoseUnit == "Dropperfuls")
                        return "Een dispenser vol";
                    else if (DoseUnit == "Drops")
                        return "Druppels";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalaties";
                    else if (DoseUnit == "Lozenges")
                        return "Zuigtabletten";
                    else if (DoseUnit == "Micrograms")
                        return "Microgram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Milliliter (ml)";
                    else if (DoseUnit == "Packets")
                        return "Pakketten";
                    else if (DoseUnit == "Pads")
                        return "Pads";
                    else if (DoseUnit == "Patches")
                        return "Pleister";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Slokken";
                    else if (DoseUnit == "Scoops")
                        return "Spatels";
                    else if (DoseUnit == "Shots")
                        return "Spuit";
                    else if (DoseUnit == "Sprays")
                        return "Spray";
                    else if (DoseUnit == "Suppositories")
                        return "Zetpillen";
                    else if (DoseUnit == "Syringe")
                        return "Spuit";
                    else if (DoseUnit == "Tablets")
                        return "Tabletten";
                    else if (DoseUnit == "Tablespoons")
                        return "Eetlepel (el)";
                    else if (DoseUnit == "Teaspoons")
                        return "Theelepel (TL)";
                    else if (DoseUnit == "Units")
                        return "Eenheden (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.polishCulture)
                {
                    // Polish table. Doses and Shots both return "Dawka". Teaspoons carries "(tsp)"
                    // while Tablespoons has no abbreviation, so the two spoon labels differ in
                    // form.
                    if (DoseUnit == "Applicatorfuls")
                        return "Pełny aplikator";
                    else if (DoseUnit == "Bags")
                        return "Torebki";
                    else if (DoseUnit == "Bars")
                        return "Baton";
                    else if (DoseUnit == "Capsules")
                        return "Kapsułki";
                    else if (DoseUnit == "Doses")
                        return "Dawka";
                    else if (DoseUnit == "Dropperfuls")
                        return "Dozownik jest pełny";
                    else if (DoseUnit == "Drops")
                        return "Krople";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalacje";
                    else if (DoseUnit == "Lozenges")
                        return "Tabletki do ssania";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Miligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Mililitr (ml)";
                    else if (DoseUnit == "Packets")
                        return "Pakiety";
                    else if (DoseUnit == "Pads")
                        return "Wkładki";
                    else if (DoseUnit == "Patches")
                        return "Plaster";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Wdechy";
                    else if (DoseUnit == "Scoops")
                        return "Szpatułka";
                    else if (DoseUnit == "Shots")
                        return "Dawka";
                    else if (DoseUnit == "Sprays")
                        return "Spray";
                    else if (DoseUnit == "Suppositories")
                        return "Czopek";
                    else if (DoseUnit == "Syringe")
                        return "Zastrzyk";
                    else if (DoseUnit == "Tablets")
                        return "Tabletki";
                    else if (DoseUnit == "Tablespoons")
                        return "Łyżka stołowa";
                    else if (DoseUnit == "Teaspoons")
                        return "Łyżeczka (tsp)";
                    else if (DoseUnit == "Units")
                        return "Jednostki (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.portugueseCulture)
                {
                    // Portuguese table. Inhalations and Puffs both return "Inalações", so two keys
                    // share one label here. The spoon units end in "(CS)" and "(CC)".
                    if (DoseUnit == "Applicatorfuls")
                        return "Aplicador cheio";
                    else if (DoseUnit == "Bags")
                        return "Saquetas";
                    else if (DoseUnit == "Bars")
                        return "Barra energética";
                    else if (DoseUnit == "Capsules")
                        return "Cápsulas";
                    else if (DoseUnit == "Doses")
                        return "Dose";
                    else if (DoseUnit == "Dropperfuls")
                        return "Um dispensador cheio";
                    else if (DoseUnit == "Drops")
                        return "Gotas";
                    else if (DoseUnit == "Grams")
                        return "Gramas (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inalações";
                    else if (DoseUnit == "Lozenges")
                        return "Pastilhas para chupar";
                    else if (DoseUnit == "Micrograms")
                        return "Microgramas (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Miligramas (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Mililitros (ml)";
                    else if (DoseUnit == "Packets")
                        return "Pacotes";
                    else if (DoseUnit == "Pads")
                        return "Pensos";
                    else if (DoseUnit == "Patches")
                        return "Penso";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Inalações";
                    else if (DoseUnit == "Scoops")
                        return "Espátula";
                    else if (DoseUnit == "Shots")
                        return "Esguichos";
                    else if (DoseUnit == "Sprays")
                        return "Spray";
                    else if (DoseUnit == "Suppositories")
                        return "Supositório";
                    else if (DoseUnit == "Syringe")
                        return "Seringa";
                    else if (DoseUnit == "Tablets")
                        return "Comprimidos";
                    else if (DoseUnit == "Tablespoons")
                        return "Colher de sopa (CS)";
                    else if (DoseUnit == "Teaspoons")
                        return "Colher de chá (CC)";
                    else if (DoseUnit == "Units")
                        return "Unidades (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.romanianCulture)
                {
                    // Romanian table. Lozenges and Tablets both return "Tablete", so the label
                    // alone cannot tell which was stored. DosePer maps to a bare "%".
                    if (DoseUnit == "Applicatorfuls")
                        return "Un aplicator plin";
                    else if (DoseUnit == "Bags")
                        return "Pungi hârtie";
                    else if (DoseUnit == "Bars")
                        return "Formă administrare";
                    else if (DoseUnit == "Capsules")
                        return "Capsare";
                    else if (DoseUnit == "Doses")
                        return "Doză";
                    else if (DoseUnit == "Dropperfuls")
                        return "Un recipient plin";
                    else if (DoseUnit == "Drops")
                        return "Picurare";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalaţii";
                    else if (DoseUnit == "Lozenges")
                        return "Tablete";
                    else if (DoseUnit == "Micrograms")
                        return "Microgram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Miligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Mililitru (ml)";
                    else if (DoseUnit == "Packets")
                        return "Pachet";
                    else if (DoseUnit == "Pads")
                        return "Tampoane";
                    else if (DoseUnit == "Patches")
                        return "Leucoplast";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Inhalare";
                    else if (DoseUnit == "Scoops")
                        return "Spatulă";
                    else if (DoseUnit == "Shots")
                        return "Doză injectare";
                    else if (DoseUnit == "Sprays")
                        return "Spray";
                    else if (DoseUnit == "Suppositories")
                        return "Uvulă";
                    else if (DoseUnit == "Syringe")
                        return "Injecţie";
                    else if (DoseUnit == "Tablets")
                        return "Tablete";
                    else if (DoseUnit == "Tablespoons")
                        return "Lingură (lg)";
                    else if (DoseUnit == "Teaspoons")
                        return "Linguriţă (lgt)";
                    else if (DoseUnit == "Units")
                        return "Unităţi (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.russianCulture)
                {
                    if (DoseUnit == "Applicatorfuls")
                        return "Аппликатор полный";
                    else if (DoseUnit == "Bags")
                        return "Пакеты";
                    else if (DoseUnit == "Bars")
                        return "Замок";
                    else if (DoseUnit == "Capsules")
                        return "Капсулы";
                    else if (DoseUnit == "Doses")
                        return "Доза";
                    else if (DoseUnit == "Dropperfuls")
                        return "Диспенсер переполнен";
                    else if (DoseUnit == "Drops")
                        return "Капли";
                    else if (DoseUnit == "Grams")
                        return "Грамм (г)";
                    else if (DoseUnit == "Inhalations")
                        return "Ингаляции";
                    else if (DoseUnit == "Lozenges")
                        return "Таблетки для рассасывания";
                    else if (DoseUnit == "Micrograms")
                        return "Микрограмм (мкг)";
                    else if (DoseUnit == "Milligrams")
                        return "Миллиграмм (мг)";
                    else if (DoseUnit == "Milliliters")
                        return "Миллилитр (мл)";
                    else if (DoseUnit == "Packets")
                        return "Пакеты";
                    else if (DoseUnit == "Pads")
                        return "Подушечки";
                    else if (DoseUnit == "Patches")
                        return "Пластырь";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Вдохи";
                    else if (DoseUnit == "Scoops")
                        return "Шпатель";
                    else if (DoseUnit == "Shots")
                        return "Брызги";
                    else if (DoseUnit == "Sprays")
                        return "Спрей";
                    else if (DoseUnit == "Suppositories")
                        return "Суппозиторий";
                    else if (DoseUnit == "Syringe")
                        return "Шприцы";
                    else if (DoseUnit == "Tablets")
                        return "Таблетки";
                    else if (DoseUnit == "Tablespoons")
                        return "Столовая ложка (ст.\u00a0л.)";
                    else if (DoseUnit == "Teaspoons")
                        return "Чайная ложка (ч.\u00a0л.)";
                    else if (DoseUnit == "Units")
                        return "Единицы измерения (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.slowakCulture)
                {
                    // Reached when CurrentAppCulture equals GeneralDeclaration.slowakCulture.
                    // Every key has a label, DosePer is a bare "%", and the spoon units carry
                    // "(PL)" and "(ČL)" like the Czech table.
                    if (DoseUnit == "Applicatorfuls")
                        return "Aplikátor je plný";
                    else if (DoseUnit == "Bags")
                        return "Vrecká";
                    else if (DoseUnit == "Bars")
                        return "Tyčinka";
                    else if (DoseUnit == "Capsules")
                        return "Kapsuly";
                    else if (DoseUnit == "Doses")
                        return "Dávka";
                    else if (DoseUnit == "Dropperfuls")
                        return "Plná odmerka";
                    else if (DoseUnit == "Drops")
                        return "Kvapky";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalácie";
                    else if (DoseUnit == "Lozenges")
                        return "Tablety na cmúľanie";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Miligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Mililiter (ml)";
                    else if (DoseUnit == "Packets")
                        return "Balíky";
                    else if (DoseUnit == "Pads")
                        return "Pad";
                    else if (DoseUnit == "Patches")
                        return "Náplasť";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Nádychy";
                    else if (DoseUnit == "Scoops")
                        return "Špachtľa";
                    else if (DoseUnit == "Shots")
                        return "Strek";
                    else if (DoseUnit == "Sprays")
                        return "Sprej";
                    else if (DoseUnit == "Suppositories")
                        return "Čapíky";
                    else if (DoseUnit == "Syringe")
                        return "Striekačka";
                    else if (DoseUnit == "Tablets")
                        return "Tablety";
                    else if (DoseUnit == "Tablespoons")
                        return "Polievková lyžica (PL)";
                    else if (DoseUnit == "Teaspoons")
                        return "Čajová lyžička (ČL)";
                    else if (DoseUnit == "Units")
                        return "Jednotky (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.slovenianCulture)
                {
                    // Slovenian table. DosePer is a bare "%", metric units keep their symbols in
                    // parentheses, and "Tablespoons" gives "Jedilna žlica (JŽ)".
                    if (DoseUnit == "Applicatorfuls")
                        return "Aplikator je poln";
                    else if (DoseUnit == "Bags")
                        return "Vrečke";
                    else if (DoseUnit == "Bars")
                        return "Žitna kaša";
                    else if (DoseUnit == "Capsules")
                        return "Kapsule";
                    else if (DoseUnit == "Doses")
                        return "Odmerek";
                    else if (DoseUnit == "Dropperfuls")
                        return "Posoda je polna";
                    else if (DoseUnit == "Drops")
                        return "Kapljice";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalacije";
                    else if (DoseUnit == "Lozenges")
                        return "Tablete za sesanje";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Miligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Mililiter (ml)";
                    else if (DoseUnit == "Packets")
                        return "Paketi";
                    else if (DoseUnit == "Pads")
                        return "Blazinice";
                    else if (DoseUnit == "Patches")
                        return "Obliž";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Vdihi";
                    else if (DoseUnit == "Scoops")
                        return "Lopatica";
                    else if (DoseUnit == "Shots")
                        return "Brizgljaj";
                    else if (DoseUnit == "Sprays")
                        return "Razpršilo";
                    else if (DoseUnit == "Suppositories")
                        return "Svečka";
                    else if (DoseUnit == "Syringe")
                        return "Brizgalka";
                    else if (DoseUnit == "Tablets")
                        return "Tablete";
                    else if (DoseUnit == "Tablespoons")
                        return "Jedilna žlica (JŽ)";
                    else if (DoseUnit == "Teaspoons")
                        return "Čajna žlička (TL)";
                    else if (DoseUnit == "Units")
                        return "Enote (U)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.serbianLatinCulture)
                {
                    // Serbian Latin table. Units ends in "(J)" rather than the "(U)" used by most
                    // other tables. Tablespoons and Teaspoons carry no abbreviation.
                    if (DoseUnit == "Applicatorfuls")
                        return "Jedan aplikator pun";
                    else if (DoseUnit == "Bags")
                        return "Kese";
                    else if (DoseUnit == "Bars")
                        return "Štangla";
                    else if (DoseUnit == "Capsules")
                        return "Kapsule";
                    else if (DoseUnit == "Doses")
                        return "Doza";
                    else if (DoseUnit == "Dropperfuls")
                        return "Jedan pun dozer";
                    else if (DoseUnit == "Drops")
                        return "Kapi";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalacije";
                    else if (DoseUnit == "Lozenges")
                        return "Pastile";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Miligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Mililitar (ml)";
                    else if (DoseUnit == "Packets")
                        return "Paketi";
                    else if (DoseUnit == "Pads")
                        return "Jastučići";
                    else if (DoseUnit == "Patches")
                        return "Flaster";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Gutljaja";
                    else if (DoseUnit == "Scoops")
                        return "Aplikator";
                    else if (DoseUnit == "Shots")
                        return "Prskalica";
                    else if (DoseUnit == "Sprays")
                        return "Sprej";
                    else if (DoseUnit == "Suppositories")
                        return "Supozitorija";
                    else if (DoseUnit == "Syringe")
                        return "Injekcija";
                    else if (DoseUnit == "Tablets")
                        return "Tablete";
                    else if (DoseUnit == "Tablespoons")
                        return "Supena kašika";
                    else if (DoseUnit == "Teaspoons")
                        return "Kašičica";
                    else if (DoseUnit == "Units")
                        return "Jedinice (J)";
                    else
                        return "";
                }
                else if (GeneralDeclaration.CurrentAppCulture == GeneralDeclaration.swedishCulture)
                {
                    // Swedish table. Pads and Patches both return "Plåster", and Shots and Sprays
                    // both return "Sprej", so four keys share two labels in this branch.
                    if (DoseUnit == "Applicatorfuls")
                        return "Applikatordoser";
                    else if (DoseUnit == "Bags")
                        return "Påsar";
                    else if (DoseUnit == "Bars")
                        return "Lås";
                    else if (DoseUnit == "Capsules")
                        return "Kapslar";
                    else if (DoseUnit == "Doses")
                        return "Dos";
                    else if (DoseUnit == "Dropperfuls")
                        return "En dispenser full";
                    else if (DoseUnit == "Drops")
                        return "Droppar";
                    else if (DoseUnit == "Grams")
                        return "Gram (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhaleringar";
                    else if (DoseUnit == "Lozenges")
                        return "Sugtabletter";
                    else if (DoseUnit == "Micrograms")
                        return "Mikrogram (µg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligram (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Milliliter (ml)";
                    else if (DoseUnit == "Packets")
                        return "Paket";
                    else if (DoseUnit == "Pads")
                        return "Plåster";
                    else if (DoseUnit == "Patches")
                        return "Plåster";
                    else if (DoseUnit == "DosePer")
                        return "%";
                    else if (DoseUnit == "Puffs")
                        return "Funktioner";
                    else if (DoseUnit == "Scoops")
                        return "Spatel";
                    else if (DoseUnit == "Shots")
                        return "Sprej";
                    else if (DoseUnit == "Sprays")
                        return "Sprej";
                    else if (DoseUnit == "Suppositories")
                        return "Suppositorium";
                    else if (DoseUnit == "Syringe")
                        return "Spruta";
                    else if (DoseUnit == "Tablets")
                        return "Tabletter";
                    else if (DoseUnit == "Tablespoons")
                        return "Matsked (msk)";
                    else if (DoseUnit == "Teaspoons")
                        return "Tesked (tsk)";
                    else if (DoseUnit == "Units")
                        return "Enheter (U)";
                    else
                        return "";
                }
                else
                {
                    // Fallback for any culture not matched above. Most labels equal the key
                    // itself. Grams, Micrograms, Milligrams, Milliliters, Tablespoons, Teaspoons
                    // and Units gain an abbreviation in parentheses, and DosePer becomes "Percent
                    // (%)". For example, "Micrograms" gives "Micrograms (mcg)" while "Bags" gives
                    // "Bags". An unknown key still returns "".
                    if (DoseUnit == "Applicatorfuls")
                        return "Applicatorfuls";
                    else if (DoseUnit == "Bags")
                        return "Bags";
                    else if (DoseUnit == "Bars")
                        return "Bars";
                    else if (DoseUnit == "Capsules")
                        return "Capsules";
                    else if (DoseUnit == "Doses")
                        return "Doses";
                    else if (DoseUnit == "Dropperfuls")
                        return "Dropperfuls";
                    else if (DoseUnit == "Drops")
                        return "Drops";
                    else if (DoseUnit == "Grams")
                        return "Grams (g)";
                    else if (DoseUnit == "Inhalations")
                        return "Inhalations";
                    else if (DoseUnit == "Lozenges")
                        return "Lozenges";
                    else if (DoseUnit == "Micrograms")
                        return "Micrograms (mcg)";
                    else if (DoseUnit == "Milligrams")
                        return "Milligrams (mg)";
                    else if (DoseUnit == "Milliliters")
                        return "Milliliters (ml)";
                    else if (DoseUnit == "Packets")
                        return "Packets";
                    else if (DoseUnit == "Pads")
                        return "Pads";
                    else if (DoseUnit == "Patches")
                        return "Patches";
                    else if (DoseUnit == "DosePer")
                        return "Percent (%)";
                    else if (DoseUnit == "Puffs")
                        return "Puffs";
                    else if (DoseUnit == "Scoops")
                        return "Scoops";
                    else if (DoseUnit == "Shots")
                        return "Shots";
                    else if (DoseUnit == "Sprays")
                        return "Sprays";
                    else if (DoseUnit == "Suppositories")
                        return "Suppositories";
                    else if (DoseUnit == "Syringe")
                        return "Syringe";
                    else if (DoseUnit == "Tablets")
                        return "Tablets";
                    else if (DoseUnit == "Tablespoons")
                        return "Tablespoons (tbsp)";
                    else if (DoseUnit == "Teaspoons")
                        return "Teaspoons (tsp)";
                    else if (DoseUnit == "Units")
                        return "Units (U)";
                    else
                        return "";
                }
            }
        }

        /// <summary>
        /// Route text, stored and returned as is; nothing here parses or localizes it.
        /// </summary>
        public string HowTaken { get => _HowTaken; set => _HowTaken = value; }
        /// <summary>
        /// Frequency text, stored unchanged; not converted into any schedule by this class.
        /// </summary>
        public string HowOftenTaken { get => _HowOftenTaken; set => _HowOftenTaken = value; }
        /// <summary>
        /// Reason text, returned exactly as set.
        /// </summary>
        public string ReasonForTaking { get => _ReasonForTaking; set => _ReasonForTaking = value; }
        /// <summary>
        /// Note text; may be null, since no default string is supplied.
        /// </summary>
        public string Note { get => _Note; set => _Note = value; }
        /// <summary>
        /// Creation time. Null is allowed and is the default, and nothing here fills it in
        /// automatically.
        /// </summary>
        public DateTime? CreatedDate { get => _CreatedDate; set => _CreatedDate = value; }
        /// <summary>
        /// Update time. Setting other properties does not refresh it, so callers assign it
        /// themselves.
        /// </summary>
        public DateTime? UpdatedDate { get => _UpdatedDate; set => _UpdatedDate = value; }
        /// <summary>
        /// Revision number. The class never bumps it on change, so keeping it current is the
        /// caller's job.
        /// </summary>
        public int Revision { get => _Revision; set => _Revision = value; }
        /// <summary>
        /// Reads and writes _DeleteDate. Setting it does not change IsDeleted.
        /// </summary>
        public DateTime? DeletedDate { get => _DeleteDate; set => _DeleteDate = value; }
        /// <summary>
        /// Reads and writes _IsDeletd. Setting it does not change DeletedDate, so the flag and the
        /// date can disagree.
        /// </summary>
        public bool IsDeleted { get => _IsDeletd; set => _IsDeletd = value; }
        /// <summary>
        /// Stored and returned without conversion; null by default.
        /// </summary>
        public DateTime? GlobalTime { get => _GlobalTime; set => _GlobalTime = value; }
        /// <summary>
        /// False until a caller sets it; nothing here clears it after a save.
        /// </summary>
        public bool IsNewRecord { get => _IsNewRecord; set => _IsNewRecord = value; }
        /// <summary>
        /// Plain source text, independent of UpdatedSource and MedicationSource.
        /// </summary>
        public string Source { get => _Source; set => _Source = value; }
        /// <summary>
        /// Not copied from or into Source by any member here.
        /// </summary>
        public string UpdatedSource { get => _UpdatedSource; set => _UpdatedSource = value; }
        /// <summary>
        /// No member of this class reads this flag.
        /// </summary>
        public bool CheckAll { get => _CheckAll; set => _CheckAll = value; }
        /// <summary>
        /// Plain string, null until set and never derived from the other source fields.
        /// </summary>
        public string MedicationSource { get => _MedicationSource; set => _MedicationSource = value; }
    }
}
