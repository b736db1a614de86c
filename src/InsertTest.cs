using UnityEngine;

/// <summary>
/// Builds one multi-row SQL INSERT of bot users from the names below and writes it to a file on
/// Start.
/// </summary>
public class InsertTest : MonoBehaviour
{

    private string[] names = { "SinitAbaa", "Seppo88", "ManuelaA" ,"RaissaMelo", "MeloBarbosa", "SladanaK", "KraljG", "GenjiNi", "XiaHeT", "LeeHe",
                                "XuueMa", "JuanWu", "JunSung", "FuturaYonas", "HagosSara", "Zula", "Tesfay", "MezanSenay", "Abaalom", "Jorma88",
                                "Abendroth2", "Farbetson", "SchweitzerA", "MathiasR", "PrimoLeyva", "SelenaA", "AparicoTovar", "PenelopeS",
                                "SarabiaN", "MarianneB", "BotelloH", "XiomaraA", "AguileraM", "Montalvo", "HajnalG", "GabriellaS", "BlankaD",
                                "DavidB", "Szegerny", "Krisztina3", "AngyalL", "LinkaRia", "Toth98", "Noemi55", "Balinta89", "VitalyK", "KolsovaF",
                                "RuslanaP", "Pokrovskaya", "HedwigS88", "AlinaP90", "Prokhorova", "EgorL", "Levrentiev89", "DamianG", "GolubovD", "KrystynW",
                                "Wysocki89", "LechoslawW", "Zielinski02", "DominikZ", "NadziejaS", "SobczakN", "Dyta99", "SymanskaD", "KseniaW", "Emmie89",
                                "TuwaA", "HeddaH03", "NannaN", "PetterB", "Blom00", "DaniB05", "BerggrenS", "MarlomB", "KimNN", "NgocN",
                                "Nhi889", "QuynhA", "AnGuy87", "LuongThi", "Chung Thi", "Mentha", "CaramellaM", "TantaS", "MaymunahR", "RihamM",
                                "LatifahR", "HajarW", "Guirguis99", "RachelM", "Martindale", "Alexandr4", "HamishC", "CorriganJ", "HardGuy1", "JulianBoss",
                                "LordAbbys", "Iuhrova", "PokornaH", "sabinaR", "Dvorakova1", "VladimirS", "BouwMar", "HermanS", "IemkeP", "Pastoors05",
                                "LidwinaP", "Popper78", "ClemensS", "AllanN", "NiemeijerA", "ShadiV", "PryorS", "MathenaL", "MassonO", "OrvilleM",
                                "FerrauT", "TessierF", "CosteauJ", "JeanC89", "AbelsenO", "LundbladM", "Neja99", "NukaD02", "FanniT", "EdvardH",
                                "Hansen221", "Louisenarna", "MonaldoA", "Adalgisio99", "CalimeroS", "Sagese02", "OrnellaLori", "Clelia89", "Violanda1", "CarolaL",
                                "Meshizuka1", "ChisaA", "YumenaU", "HayakiU98", "KonliM08", "Antaak1", "Shishikafu", "Mefutaku", "MacMillanC", "JacobA",
                                "Ayala8", "AlexW55", "AliceH", "ClarkA", "Dooren4", "SuberS4", "RutgerB", "KelyW88", "Mesja_a", "MoelkerM",
                                "MuhayrRQ", "ZubarB", "BushrSh", "Safya76", "KanaanA", "VizirovS", "Sulimati", "AsyatU", "Tamila12", "Peng5",
                                "XiuXiu2", "ChiangB", "BaoKao", "Xin787", "Pigfu10", "Ljubica55", "Karolina33", "HrvojeDude", "MatejP6", "Nicolai4",
                                "MadsK", "Nogard44", "BertramJ", "VilladsR", "Sonja77", "SumialaS", "Aki82", "KuivalainenK", "ValtteriV", "JoukoS",
                                "Savoheimo", "Halavari77", "KoivulaT", "Pirhonen1", "PekkaT", "Erno221", "AleksiH", "Hessu44", "Heiskanen", "Fillinki",
                                "Lumpukka", "Vaskola", "Crisu33"};

    void Start()
    {
        Debug.LogError("SHOULD WRITE FILE");

        string sqlStr = "INSERT INTO Users (Username, SkillRating, Country, Region, Created, LastLogin, IsBanned) VALUES ";

        for (int i = 0; i < names.Length; i++)
        {
            // Single quotes are doubled to escape them in SQL; each bot gets a random rating from
            // 0 to 499.
            sqlStr += "('" + names[i].Replace("'", "''") + "', " + Random.Range(0, 500) + ", 'FI', 'EU', '2020-09-22', '2020-09-22', 0),";
        }

        // Every row ends in a comma, including the last, which must be trimmed before the
        // statement is run.
        System.IO.File.WriteAllText(@"C:\Users\devuser\botnameInsert.txt", sqlStr);
    }
}
