/*
 * Changes how terminal codes are generated, typed and checked. A prefix on
 * SerialGenerator.Generate replaces the code-word pool with a per-level list from LevelArr or with
 * the built-in set. A replacement for the terminal's ParseInput handles history, caret movement,
 * delete, tab completion and typed characters. On the way out, WantToSendTerminalCommand_Prefix
 * turns any parameter longer than 24 characters into "#" plus 24 hex digits of its SHA-256. On the
 * way in, ReceiveCommand hashes the code the terminal expects in the same way and, on a match,
 * puts the plain code back before the original handler runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LevelGeneration;
using UnhollowerBaseLib;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Security.Cryptography;

namespace selledex.ComplicatedPassword
{
    /// <summary>
    /// Holds only static state, the code-word lists, which every hook shares with whatever fills
    /// LevelArr.
    /// </summary>
    public static class ComplicatedPasswordHook
    {
        /// <summary>
        /// Fallback pool used when LevelArr has no entry for the active layout; ToArray builds a
        /// new array on each Generate, so the list itself is never handed to the game.
        /// </summary>
        private static List<string> _predefinedSet = new List<string>()
        {
            "kakatogaeshinatsuwatoketeohikuka",
            "geazemichihigurenomichiyasashieg",
            "aonoyumejiwatokuhateharukautanos",
            "okomizuniyokotautemochihanabigai",
            "mashizundettadoetokaerumitainino",
            "korunonarakiokudakejaiyadatosata",
            "yandanegaigotoishinoshitaniomoid",
            "asunamidaosottonuguinametaondowa",
            "atsuimamaikuranaitemosamenaimama",
            "desaitadaishigaitsumademoukabuyo",
            "kaminonagetasaikorodetaramedetar",
            "ameshinjirarenaikokainadoososugi",
            "teneimademosetsunanotoriameakani",
            "tsukususoratondeikenaisenwanotor",
            "igaokuatawazunisayonaraonarashit",
            "suzukerukusakidesurimukeruguraik",
            "izutsukiyasukutemomushiniobietes",
            "akendemitemoyamabikowamokoeokaes",
            "anaineaobanosakieokuridasukawano",
            "hikariomoidasunamidaosottonuguin",
            "ametaondowaatsuimamaikuranaitemo",
            "samenaimamadesaitadaishigaitsuma",
            "demoukabuyosorejasorejamatanekok",
            "odeaimashoitsumonomichidemachiaw",
            "aseasorejasorejamatanekanarazuku",
            "ruyorainenmomatanebaibaiselledexc",
            "atricyurarifutariurundamokutokoe",
            "gayomunenisasarudokokanokiokugas",
            "hittanitoketeuzumakunotojikometa",
            "kotobadewatsutaerarenakutekawasu",
            "otowahitotsuzutsutokiouchiaketeb",
            "otsuribotsurihirogarunowakurokus",
            "himinoyoiyayoiyayokonomamadeitey",
            "okonnaomoiwamoshitakunaideshosod",
            "eshoyumedemitetaanokononamaeoyob",
            "itsuzuketaayumusakietoomoikaesun",
            "anjikanokiokugamunedekogeteuzuma",
            "kunotatoesoregatokinonakadesabik",
            "uchihatetemotaisetsunamonowamoko",
            "koniarumonodakedeshohoranomikoma",
            "resonakokorononakademitsuketanow",
            "ayumekagenutsutsukasenakaawaseno",
            "kagaminoyonimajiwarukotononaimon",
            "onamidanagarakuzureochiteyukukag",
            "enosakiwaonajiomokageaimainamama",
            "sugoshitasakiwasukuinonaihigekik",
            "anamodorenaitokinonakamiomakaset",
            "amamakasureyukudokutaowattenaish",
            "igotogatakusanarimasukaramadayas",
            "unjadamedesuytoarukotobagakimini",
            "tsukisasariomoiyarinoketsujotoka",
            "tachidakenokobiwakusarennokimito",
            "atashiniyokuniteirusoredemosukit",
            "okaaishitatteijanaikashibaridare",
            "mofurenaiyokoremounmeijanaikakie",
            "rukierutoaruaiyoowarukoroniwakim",
            "iniaiteruyoaikahokkawakarazuhana",
            "tsukotowananitoshiyokakimigakure",
            "tanamidawaatashiganomihosukarayo",
            "wamushidemoitoamaiusookuretarani",
            "gedasetanokanaaishitatteiunodesu",
            "kashigamitsuitemokakukotookorosh",
            "itatteijanaikakimigakirauatashin",
            "anteaishitatteijanaikashibaridar",
            "emofurenaiyokoremounmeijanaikaki",
            "erukierutoaruaiyokyukutsuwakirai",
            "tsutawatteshimaukarauwabenokesho",
            "ousukukasaneruhoshitoomotabitaio",
            "ngaubawareitsumonokukiekaetteshi",
            "maunewatashiwaeraideshozuttogawa",
            "niitabokunoinaisekaikimiwanodoot",
            "sumaraserunoamasashikusukidearuk",
            "otoomotteumarenakattawatashiwasu",
            "beteosutedemoichibannozondeitamo",
            "nogatenihairebaitosoomotteitashi",
            "zumeshizumeikigurushidarotaninno",
            "kokyugamodokashikyorigatsumaruit",
            "aminajimuyogoretahaigamitasareru",
            "toritomenonaihowanikosaiowazukan",
            "aatsuryokuutagatteshimautsukamot",
            "oshiteitemoyuraudakenaraitsumono",
            "kukiotorikondeshimaunewatashiwai",
            "takattayozuttokanjitetaimiokakus",
            "ukehaikiminohaiomitashitainoaira",
            "naitonakunatteshimaebaitosugarie",
            "rarenakattabokuosubeteotometemoi",
            "chibannozondeitamonogakoboreochi",
            "teikunantesoregaiyadekuruesusame",
            "konnanikurushinonarasetsunaoikir",
            "ukotosaemoikinoneotometeyurusana",
            "ideyoyogoreteitanowabokunohokono",
            "ibashonishukufukuwaotozurenakatt",
            "akitaiwasubeteuragirarebokunokot",
            "obawasubetedaitaihiniyadasoreijo",
            "iwanaidewatashiwawatashiwawatash",
            "iwakokyuotebanashiteshimattaumar",
            "erumaekarakimiomatteitabokuwabok",
            "unoyakumeohatasewashinakattadaka",
            "ranodootsumaraserunoamasashikusu",
            "kidearukotoomotteumarenakattawat",
            "ashiwasubeteosutetemoichibannozo",
            "ndeitamonogatenihairebaitosoomot",
            "teitashizumeshizumeikigurushidar",
            "otaninnokokyumomodokashikyorigat",
            "sumaruitamikaeriyogoretahaiomita",
            "shiteyogoretabokuonomikondeyogor",
            "etawatashinoikiwatomarusakurasak",
            "uraaitaiyoiyadakunniimasuguaitai",
            "yodaijobumonakanaidewatashiwakaz",
            "eanataotsutsundeiruyosakurasakur",
            "aaitaiyoiyadakunniimasuguaitaiyo",
            "arigatozuttodaisukiwatashiwahosh",
            "ianataomimamotsuzukeruanatanidea",
            "eteyokattahontonihontoniyokattak",
            "okonimoirenakunacchattamoikanaku",
            "chahontogomennewatashiwamoichini",
            "ndetoitokoroniikanakuchadokoette",
            "kikanaidenandettekikanaidehontog",
            "omennewatashiwamoanatanosobaniir",
            "arenakunattanoitsumonosanpomichi",
            "sakuranamikionuketeyukiyokuasond",
            "akawamonouenosoranohikaruhoetomo",
            "aenakunarukedosabishikedoheikida",
            "youmareteyokattahontoyokattaanat",
            "anideatteyokattasakurasakuraaita",
            "iyoiyadakunniimasuguaitaiyodaijo",
            "bumonakanaidewatashiwakazeanatao",
            "tsutsundeiruyosakurasakuraaitaiy",
            "oiyadakunniimasuguaitaiyoarigato",
            "zuttodaisukiwatashiwahoshianatao",
            "mimamoritsuzukeruanatanideaeteyo",
            "kattahontonihontoniyokattaanatan",
            "okaeriomatsugogoanatanoashiotona",
            "nigenaikotowatashiwasoichibannoy",
            "orokobioshirimashitaanatagahanas",
            "hitekuretakotoichinichinokotoiro",
            "ironakotowatashiwasoichibannokan",
            "ashimimoshirimashitasorewaanatan",
            "oegaoanatanonamidasonoyasashisaw",
            "atashinonaoyobukoedakishimeruude",
            "sononukumorimofurerarenaikedowas",
            "urenaiyoshiawasedayoumareteyokat",
            "tahontoyokattaanatanideatteyokat",
            "tasakurasakuraaitaiyoiyadakunnii",
            "masuguaitaiyodaijobudayokokoniir",
            "uwatashiwaharuanataoidakusorasak",
            "urasakuraaitaiyoiyadakunniimasug",
            "uaitaiyoarigatozuttodaisukiwatas",
            "hiwatorianataniutaitsuzukerusaku",
            "ranomausoranokanatameotojirebako",
            "korononakasakurasakuraaitaiyoiya",
            "dakunniimasuguaitaiyoindayohohoe",
            "ndegoranwatashiwahanaanatanoyubi",
            "sakinohanasakurasakuraaitaiyoiya",
            "dakunniimasuguaitaiyoarigatozutt",
            "odaisukiwatashiwaaianatanomuneni",
            "sakurasakuraaitaiyoiyadakunniima",
            "suguaitaiyodaijobumonakanaideana",
            "taotsutsundeiruyosakurasakuraait",
            "aiyoiyadakunniimasuguaitaiyoarig",
            "atozuttodaisukiwatashiwahoshiana",
            "taomimamoritsuzukeruanatanideaet",
            "eyokattahontonihontoniyokattahon",
            "tonihontoniyokattaneneneattokune",
            "ippotsukonodesuyoakemadenininsha",
            "betteirunonihitorigotomitainakan",
            "jichokoretotabetaitokiaruyonenom",
            "eikudekawaikomutekidaneharadatsu",
            "kedoaitsuyasashiyonenenenehanash",
            "iokiteyomegaawanaikedohaihaihaik",
            "yomihanaikedohesoredewaraenaiked",
            "oomoshiroinenanimokanjinaikedour",
            "eshikitenaideshokitenaideshokite",
            "naideshoshitterumonkocchinosukiw",
            "atodoiterukananeneneattokuneippo",
            "tsukonodesuyoakemadenininshabett",
            "eirunonihitorigotomtainakanjinen",
            "eneokubyonarettoseibokutachiwami",
            "keikendesusekaijusukideafureteru",
            "nonihitorikirimitainakanjianataw",
            "aimadonnakanjipasukodomaikainyur",
            "yokumendodanegpstsuisekiapuriben",
            "ridanekonyawamangetsugakireidane",
            "nenenehanashiokiteyowakattenaike",
            "dowakarimasuyokushiranaikedoasor",
            "enesubetteirukedosuberannahontow",
            "akanashikedoieieitainaiusotainai",
            "usotainaiusotsuiteruyokocchiofur",
            "imuitehoshikaranenenehatomakukes",
            "hiteterekakushinotenshondesudoki",
            "dokinifutaoshitemukaiautabitagen",
            "gootsukatterukanjinenenehayakuno",
            "hachitoboshibukiyonariniyumeomit",
            "ekokoronookufukakudemaigonokoita",
            "jinjimitainakanjichikainonitonoi",
            "terukanjikamattechanttenandemiga",
            "ttedattenandenayandeshimattefuan",
            "dedamatteawaninacchauaronaronsur",
            "echigausohononenenenemukanshinmo",
            "anshinmokamihitoesaneneneattokun",
            "eippotsukonodesuyoakemadenininsh",
            "abetteirunonihitorigotomitainaka",
            "njineneneokubyonarettoseibokutac",
            "hiwamikeikendesusekaijusukideafu",
            "reterunonihitorikirimitainakanji",
            "anatawaimadonnakanjininintomodai",
            "sukinakanjikatahooerabenaikanjik",
            "onbinikekitogohyakumlnokanchuhai",
            "kattekyupasentonoaonokottayoruto",
            "harunonagorinimeotsumurinagarash",
            "imokitanishiguchiutainagarasukip",
            "puyonjiamosoroidekattadasaipakai",
            "nshitekonyamomatashotingzutsudem",
            "ezamerukoroniwahotondowasureteru",
            "dodemoiyatteitsutsunanyadeoboete",
            "ruitsukaminnaotonaninattekundako",
            "nnahibiofirumuninokoshiteirukimi",
            "moitsumademozuttokodomomitainiwa",
            "ratteiyofutarideirebasubeteasobi",
            "nikawarundaowaranaiafutaawazubok",
            "uramochottoyumemitetatteideshoba",
            "kanimosarenakunattekitakuraigach",
            "odoindabokuramadayothbokuramaday",
            "othnomihoshitajuicemadasamenuyot",
            "hkyomoanobashoniikuseikakuniieba",
            "okorareniikuniawanaimanindenshan",
            "onakadekusututowaraerukimitonoLI",
            "NEkonyadokodehanasokakimetokanak",
            "yaochitsukanainaisogashikutemohe",
            "njiwayokoshitettenankatomodachin",
            "oikiokarukukoeterunekudaranaijok",
            "uderappunimomitanaitokudakedosai",
            "tsukasetagayanodokkaekikonnonank",
            "aterumanshonnitonaridoshidesumoy",
            "aninengokurainiyappasannengokura",
            "inikorekaramozuttonininkawaranai",
            "deiyosekaigachittomotanoshikunak",
            "unattemokamawanaitoomoetakotobok",
            "uranarakittodonikanatteikudeshod",
            "attebokuranininwamadaotonaninare",
            "naimamasoshiteitsumademozuttokod",
            "omomitainiwaratteiyofutarideireb",
            "asubeteasobinikawarundaowaranaia",
            "futaawazubokuramochottoyumemitet",
            "atteideshobakanimosarenakunattek",
            "itakuraigachodoindabokuramadayot",
            "hbokuramadayothnomihoshitajuicem",
            "awerenostrangerstoloveyouknowthe",
            "rulesandsodoiafullcommitmentswha",
            "timthinkingofyouwouldntgetthisfr",
            "omanyotherguyijustwannatellyouho",
            "wimfeelinggottamakeyouunderstand",
            "nevergonnagiveyouupnevergonnalet",
            "youdownnevergonnarunaroundanddes",
            "ertyounevergonnamakeyoucryneverg",
            "onnasaygoodbyenevergonnatellalie",
            "andhurtyouweveknowneachotherfors",
            "olongyourheartsbeenachingbutyour",
            "etooshytosayitinsidewebothknowwh",
            "atsbeengoingonweknowthegameandwe",
            "regonnaplayitandifyouaskmehowimf",
            "eelingdonttellmeyouretooblindtos",
            "eenevergonnagiveyouupnevergonnal",
            "etyoudownnevergonnarunaroundandd",
            "esertyounevergonnamakeyoucryneve",
            "rgonnasaygoodbyenevergonnatellal",
            "ieandhurtyounevergonnagiveyouupn",
            "evergonnaletyoudownnevergonnarun",
            "aroundanddesertyounevergonnamake",
            "youcrynevergonnasaygoodbyeneverg",
            "onnatellalieandhurtyouoohgiveyou",
            "upoohgiveyouupnevergonnagiveneve",
            "rgonnagivegiveyouupnevergonnagiv",
            "enevergonnagivegiveyouupweveknow",
            "neachotherforsolongyourheartsbee",
            "nachingbutyouretooshytosayitinsi",
            "dewebothknowwhatsbeengoingonwekn",
            "owthegameandweregonnaplayitijust",
            "wannatellyouhowimfeelinggottamak",
            "eyouunderstandnevergonnagiveyouu",
            "pnevergonnaletyoudownnevergonnar",
            "unaroundanddesertyounevergonnama",
            "keyoucrynevergonnasaygoodbyeneve",
            "rgonnatellalieandhurtyounevergon",
            "nagiveyouupnevergonnaletyoudownn",
            "evergonnarunaroundanddesertyoune",
            "vergonnamakeyoucrynevergonnasayg",
            "oodbyenevergonnatellalieandhurty",
            "ounevergonnagiveyouupnevergonnal",
            "etyoudownnevergonnarunaroundandd",
            "esertyounevergonnamakeyoucryneve",
            "rgonnasaygoodbyenevergonnatellal",
            "ieandhurtyuaoiyukiwatashitenshid",
            "emoakumademonaitoomokedokokorona",
            "ntetaninnokagaminiutsutterunisem",
            "onodeatobniwakerareterusentakush",
            "idattemigiteoarukuanatanokaoiros",
            "hidaikamonewatashisukoshikurakun",
            "attahokagonoaigasukidattakinokur",
            "uttakurasurumudewananimokanjinai",
            "nosenseinimienaikakudogoryoshinn",
            "oshiranaitokoroshinzogakakusaret",
            "eiruyoikowaminnakaerihajimetakar",
            "asuganaitaanataniutsuruwatashiwa",
            "kokorottemonoshinjiterumujakinar",
            "ezonansusayonaraoiwanainowaanata",
            "niminukareteshimawanaiyoniwatash",
            "isenseinomaededakemajimeburukoiy",
            "anandasoiutoanatawakomarigaodeut",
            "sumuiteitajissaiwadodemoyokattah",
            "ondaiwabetsunomonodattasaiteigak",
            "akusareteiruyoikowaminnaotonanin",
            "attayumekarasametaanatatoarukuwa",
            "tashigakiokuninattetozakarueichi",
            "nosenakaarigatooiwanainowadokoka",
            "dekirawareteshimawanaiyonijibunn",
            "oakuitokozenbushitteirukageboshi",
            "gasakimawarisurukaerimichiosusum",
            "utabihanareteittazeijakunawatash",
            "inoideasayonaraoiwanainowaanatag",
            "anomikomareteshimawanaiyonitsume",
            "taidaisannoshinzogawatashitachio",
            "mitsumeteiyunlinyinaoiyukimaofan",
        };

        /// <summary>
        /// Code lists by main level layout id, filled from PasswordConfig.json.
        /// </summary>
        public static Dictionary<uint, string[]> LevelArr = new Dictionary<uint, string[]>();

        /// <summary>
        /// Set by the first replacement and never reset; the pool is replaced on every Generate, so
        /// each level gets its own list.
        /// </summary>
        private static bool _isReplaced = false;


        /// <summary>
        /// Runs before SerialGenerator.Generate and replaces its code-word pool with the list of the
        /// level being generated, or with the 32-letter set when that level has none.
        /// </summary>
        public static void Prefix_Generate()
        {
            _isReplaced = true;
            // TryGetValue picks the level's own array by ActiveExpedition.LevelLayoutData and
            // otherwise copies the fallback list. A prefix that returns void never skips the
            // original, so Generate always runs afterwards and draws from the pool set here.
            SerialGenerator.m_codeWords = new(LevelArr.TryGetValue(RundownManager.ActiveExpedition.LevelLayoutData, out var keys) ? keys : _predefinedSet.ToArray());
        }

        #region Input

        /// <summary>
        /// Harmony prefix that fully replaces LG_TERM_PlayerInteracting.ParseInput: every path
        /// returns false, so the original method never runs and all keyboard handling for the frame
        /// happens here. The caret is kept as m_caretBlinkOffsetFromEnd, a value in [-length, 0],
        /// where 0 means after the last character.
        /// </summary>
        public static bool Prefix_ParseInput(LG_TERM_PlayerInteracting __instance)
        {
            // History keys: StepBuffer(true) for up and StepBuffer(false) for down swap in a
            // stored line, and offset 0 puts the caret at its end.
            if (__instance.m_allowStepBuffer && InputMapper.GetButtonDown.Invoke(InputAction.Terminal_StepBackward_UpArrow, eFocusState.FPS))
            {
                __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON);
                __instance.m_terminal.m_currentLine = __instance.m_terminal.m_command.StepBuffer(true);
                __instance.m_terminal.m_caretBlinkOffsetFromEnd = 0;
            }
            else if (__instance.m_allowStepBuffer && InputMapper.GetButtonDown.Invoke(InputAction.Terminal_StepForward_DownArrow, eFocusState.FPS))
            {
                __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON);
                __instance.m_terminal.m_currentLine = __instance.m_terminal.m_command.StepBuffer(false);
                __instance.m_terminal.m_caretBlinkOffsetFromEnd = 0;
            }

            // A caret move shuts out delete, tab and typing in the same frame, since those sit in
            // the else branch below.
            if (__instance.m_allowMoveCaretLeftRight && InputMapper.GetButtonDown.Invoke(InputAction.Terminal_MoveLeft, eFocusState.FPS))
            {
                __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON);
                // Example: for "ABCD" the offset goes 0, -1, -2, -3, -4 with repeated left presses
                // and then stays at -4, the start of the line.
                __instance.m_terminal.m_caretBlinkOffsetFromEnd = Mathf.Clamp(__instance.m_terminal.m_caretBlinkOffsetFromEnd - 1, -__instance.m_terminal.m_currentLine.Length, 0);
            }
            else if (__instance.m_allowMoveCaretLeftRight && InputMapper.GetButtonDown.Invoke(InputAction.Terminal_MoveRight, eFocusState.FPS))
            {
                __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON);
                // Moving right from 0 stays at 0, so the caret cannot pass the end of the line.
                __instance.m_terminal.m_caretBlinkOffsetFromEnd = Mathf.Clamp(__instance.m_terminal.m_caretBlinkOffsetFromEnd + 1, -__instance.m_terminal.m_currentLine.Length, 0);
            }
            else
            {
                // caretIndex counts from the start: for "ABCD" with offset -1, caretIndex = 4 - 1 = 3,
                // the character just before the caret being "D".
                var isDeleteDown = InputMapper.GetButtonDown.Invoke(InputAction.Terminal_Delete, eFocusState.FPS);
                // True only for a non-empty line with the caret before its end; it is handed to
                // OnBack and OnRegularInput.
                var caretInLine = __instance.m_terminal.m_currentLine.Length > 0 && __instance.m_terminal.m_caretBlinkOffsetFromEnd < 0;
                var caretIndex = __instance.m_terminal.m_currentLine.Length + __instance.m_terminal.m_caretBlinkOffsetFromEnd;
                var length = __instance.m_terminal.m_currentLine.Length;
                // A caret at the end gives caretIndex == length, which is out of range for Remove, so
                // it is pulled back to the last character.
                if (caretIndex >= 0 && isDeleteDown && length > 0)
                {
                    if (caretIndex >= __instance.m_terminal.m_currentLine.Length)
                    {
                        // Example: "ABCD" at offset 0 gives caretIndex 4, pulled back to 3, so "D"
                        // is removed and "ABC" remains.
                        caretIndex = Mathf.Max(0, __instance.m_terminal.m_currentLine.Length - 1);
                    }

                    // Removes the character after the caret. Example: "ABCD" with offset -2 gives
                    // caretIndex 2, removes "C" and leaves "ABD".
                    __instance.m_terminal.m_currentLine = __instance.m_terminal.m_currentLine.Remove(caretIndex, 1);
                    // The offset moves one step towards the end, clamped by the old length, so in
                    // the example above -2 becomes -1 and the caret stays before "D"; at the end
                    // it stays 0.
                    __instance.m_terminal.m_caretBlinkOffsetFromEnd = Mathf.Clamp(__instance.m_terminal.m_caretBlinkOffsetFromEnd + 1, -length, 0);
                }

                // Tab is read from Unity's Input rather than InputMapper. When it is pressed, the
                // frame's typed characters are not read at all.
                if (__instance.m_allowAutoComplete && Input.GetKeyDown(KeyCode.Tab))
                {
                    var line = default(string);
                    // A failed completion returns at once, leaving the line unchanged and playing
                    // no sound.
                    if (!(__instance.m_terminal.m_command.TryUpdateLineForAutoComplete(__instance.m_terminal.m_currentLine, ref line)))
                    {
                        return false;
                    }

                    __instance.m_terminal.m_currentLine = line;
                    __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_AUTO_COMPLETE);
                }
                else
                {
                    var inputString = "";
                    // Typed text is read only when the terminal is not paused waiting for a key
                    // and focus is FPS; otherwise the loop below runs over an empty string and
                    // does nothing.
                    if (!__instance.m_terminal.IsWaitingForAnyKeyInLinePause && FocusStateManager.CurrentState == eFocusState.FPS)
                    {
                        inputString = Input.inputString;
                    }

                    foreach (char c in inputString)
                    {
                        const char back = '\b';
                        const char newLineChar = '\r';
                        // A forbidden character ends the whole method, so every character after it
                        // in the same frame, a carriage return included, is dropped.
                        for (var i = 0; i < __instance.m_forbiddenChars.Length; i++)
                        {
                            if (c.Equals((char)__instance.m_forbiddenChars[i]))
                            {
                                return false;
                            }
                        }

                        // Backspace removes and carriage return submits the line; caretInLine, caretIndex
                        // and length are taken once before the loop, so every character in the frame
                        // uses the same caret position.
                        if (c.Equals(back))
                        {
                            // Backspace on a line that was empty at the start of the frame does
                            // nothing.
                            if (length > 0)
                            {
                                __instance.OnBack(caretInLine, caretIndex, length);
                            }
                        }
                        else if (c.Equals(newLineChar))
                        {
                            // Each carriage return in the frame calls OnReturn once.
                            __instance.OnReturn();
                        }
                        else if (length < 99999)
                        {
                            __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_INPUT_1ST_PERSON);
                            // Each accepted character plays the input sound before it is inserted
                            // at the caret through OnRegularInput.
                            __instance.OnRegularInput(caretInLine, caretIndex, c);
                        }
                    }
                }
            }

            // Always false, so the original ParseInput is skipped even on a frame with no input.
            return false;
        }

        #endregion

        #region Hash

        /// <summary>
        /// Returns SHA-256 of text + salt, encoded as UTF-8, as 64 uppercase hex digits without
        /// dashes. Null or empty text gives an empty string whatever the salt. Both callers pass no
        /// salt.
        /// </summary>
        private static string HashString(string text, string salt = "")
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // Uses SHA256 to create the hash
            using var sha = new SHA256Managed();
            // Convert the input string to a byte array and compute the hash
            var textBytes = Encoding.UTF8.GetBytes(text + salt);
            return BitConverter.ToString(sha.ComputeHash(textBytes))
            // Returns hexadecimal string
                .Replace("-", string.Empty);
        }

        /// <summary>
        /// Harmony prefix on LG_ComputerTerminalManager.WantToSendTerminalCommand. param1 is taken
        /// by ref, so the rewritten value is the one the original sends.
        /// </summary>
        public static void WantToSendTerminalCommand_Prefix(uint terminalID, TERM_Command command, string inputString, ref string param1, string param2)
        {
            if (param1 != null)
                Logger.Log("Send Code:" + param1);
            // Only parameters over 24 characters are hashed, and uplink connect commands keep
            // theirs. Shorter codes travel unchanged, and ReceiveCommand ignores them because they
            // do not start with "#".
            if (param1 != null && param1.Length > 24 && command != TERM_Command.TerminalUplinkConnect && command != TERM_Command.TerminalCorruptedUplinkConnect)
            {
                // The code is hashed exactly as typed, with no case change on this side.
                var hash = HashString(param1);
                // SHA-256 always gives 64 hex digits here, so the Min only matters for an empty
                // hash, which cannot happen because param1 is longer than 24 characters.
                hash = hash.Substring(0, System.Math.Min(24, hash.Length));
                // Example: a 32-letter code becomes "#" plus the first 24 of its 64 hex digits, 25
                // characters in all.
                param1 = "#" + hash;
                Logger.Log("Hashed Code:" + param1);
            }
        }

        /// <summary>
        /// Harmony prefix on LG_ComputerTerminalCommandInterpreter.ReceiveCommand that rewrites
        /// param1 before the original handles the command.
        /// </summary>
        public static void ReceiveCommand(LG_ComputerTerminalCommandInterpreter __instance, TERM_Command cmd, string inputLine, ref string param1, string param2)
        {
            if (param1 != null)
                Logger.Log("Recv Code:" + param1);

            // Only hashed parameters, those starting with "#", are touched; anything else reaches
            // the original as received.
            if (string.IsNullOrEmpty(param1) || param1[0] != '#')
                return;

            string setPassword = null;

            // The expected code comes from the reactor override, the current uplink round or the
            // terminal password, depending on the command. Any other command leaves setPassword
            // null.
            switch (cmd)
            {
                case TERM_Command.ReactorVerify:
                {
                    // The reactor's code is used only while it is ready for verification;
                    // otherwise the hashed parameter passes through unchanged.
                    if (__instance.m_terminal.ConnectedReactor != null && __instance.m_terminal.ConnectedReactor.ReadyForVerification)
                    {
                        setPassword = __instance.m_terminal.ConnectedReactor.CurrentStateOverrideCode;
                    }

                    break;
                }
                case TERM_Command.TerminalUplinkVerify:
                case TERM_Command.TerminalCorruptedUplinkVerify:
                {
                    // The uplink's code is used only while the uplink is connected and not yet
                    // solved.
                    if (__instance.m_terminal.UplinkPuzzle.Connected && !__instance.m_terminal.UplinkPuzzle.Solved)
                    {
                        setPassword = __instance.m_terminal.UplinkPuzzle.CurrentRound.CorrectCode;
                    }

                    break;
                }
                case TERM_Command.EnterSecurityCheckpointCode:
                {
                    setPassword = __instance.m_terminal.m_password;
                    break;
                }
            }

            // With no expected code there is nothing to compare, and the "#" form is passed on as
            // is.
            if (setPassword == null)
                return;

            // The expected code is uppercased before hashing, as the terminal keeps typed letters,
            // and the sender's 24-digit form is rebuilt, then lowercased, because parameters reach
            // ReceiveCommand in lower case while BitConverter produces uppercase hex.
            var sendHash = HashString(setPassword.ToUpper());
            sendHash = sendHash.Substring(0, System.Math.Min(24, sendHash.Length)).ToLower();
            Logger.Log("Expected Password:" + sendHash);

            // The comparison is case-sensitive; the sender's uppercase hex digits match because
            // they arrive lowercased.
            if (sendHash == param1.Substring(1))
            {
                // On a match the original handler receives the plain expected code, as if it had
                // been typed in full.
                param1 = setPassword;
            }
            else
            {
                // A mismatch becomes ten asterisks, so the hash itself never reaches the original
                // handler.
                param1 = "**********";
            }
        }
        # endregion
    }
}
