/*
 * Hands out the program's images as static properties grouped by screen area, each read building a
 * fresh blank bitmap through ThemeResourceManager.Placeholder at a size fixed for its group.
 * Nothing is cached and no state is shared between properties, so they can be read in any order.
 * Two reads of one property give two separate Bitmap objects, and each belongs to the caller, who
 * may dispose it without affecting anyone else. None of the getters reads CurrentThemeResource or
 * calls GetImage, so switching the theme by name changes nothing returned here.
 */
using System.Drawing;
using SOLVIZA.Resources.Themes;

namespace SOLVIZA.Resources
{
    /// <summary>
    /// The program's images by group. The image files are not shipped: each image is a blank
    /// placeholder of the size its group's screens draw.
    /// </summary>
    public static class ImagesManager
    {
        /// <summary>
        /// Holds one image at 64 by 64. Bitmap(int, int) makes a 32-bit ARGB image, so each read
        /// allocates 64 × 64 × 4 = 16,384 bytes of pixels.
        /// </summary>
        public static class Animation
        {
            /// <summary>
            /// Because every read builds a new bitmap, a caller that reads this once per animation
            /// frame gets one new image per frame. Disposing each one once it is no longer drawn
            /// keeps that from piling up.
            /// </summary>
            public static Image Searchings { get { return ThemeResourceManager.Placeholder(64, 64); } }
        }

        /// <summary>
        /// Every image here is 96 by 96, so switching between any two of them keeps the same
        /// bounds. Each read costs 96 × 96 × 4 = 36,864 bytes of pixels.
        /// </summary>
        public static class Application
        {
            /// <summary>
            /// Each name in this group comes as a plain and an _Active form. Both forms build
            /// identical blank 96 by 96 images, so flipping a button between them shows no change
            /// on screen.
            /// </summary>
            public static Image HartComunicator { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image HartComunicator_Active { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image LeakTest { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image LeakTest_Active { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image WireHelp { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image WireHelp_Active { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image Calibrator { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image Calibrator_Active { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image DataManager { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image DataManager_Active { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image Setup { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image Setup_Active { get { return ThemeResourceManager.Placeholder(96, 96); } }
            /// <summary>
            /// Channel also has a property named FF, but that one is 48 by 48. The two are told
            /// apart only by the class written before them: ImagesManager.Application.FF gives 96
            /// by 96 and ImagesManager.Channel.FF gives 48 by 48.
            /// </summary>
            public static Image FF { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image FF_Active { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image ProfibusPA { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image ProfibusPA_Active { get { return ThemeResourceManager.Placeholder(96, 96); } }
        }

        /// <summary>
        /// All five images are 48 by 48, which is 9,216 bytes of pixels per read. UpArrow and
        /// DownArrow have the same size and content, so code can swap them freely without changing
        /// layout.
        /// </summary>
        public static class AutoControlPanel
        {
            public static Image AutoStep { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DownArrow { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Slope { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image StartDelay { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UpArrow { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Placeholder takes width first and height second, so every image here reports Width 40
        /// and Height 20. That is 800 pixels, or 3,200 bytes, per read.
        /// </summary>
        public static class Battery
        {
            public static Image Adapter { get { return ThemeResourceManager.Placeholder(40, 20); } }
            /// <summary>
            /// Background and Background_Red build the same blank 40 by 20 image; the colour in the
            /// second name is not applied anywhere in this code.
            /// </summary>
            public static Image Background { get { return ThemeResourceManager.Placeholder(40, 20); } }
            public static Image Background_Red { get { return ThemeResourceManager.Placeholder(40, 20); } }
            /// <summary>
            /// BigLighting and SmallLighting come out the same size; Big and Small in their names
            /// don't change the 40 by 20 passed to Placeholder.
            /// </summary>
            public static Image BigLighting { get { return ThemeResourceManager.Placeholder(40, 20); } }
            public static Image ChargingAbnormal { get { return ThemeResourceManager.Placeholder(40, 20); } }
            public static Image ChargingBackground { get { return ThemeResourceManager.Placeholder(40, 20); } }
            public static Image SmallLighting { get { return ThemeResourceManager.Placeholder(40, 20); } }
        }

        /// <summary>
        /// All eighteen images are 48 by 48. Several names here, such as Delete, Help, Reset and
        /// Save, also appear in other groups. Each is a separate property whose size is set by its
        /// own group: Control.Delete, for example, is 32 by 32.
        /// </summary>
        public static class BottomWhiteButton
        {
            public static Image Add { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image AllSelect { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image CommStatus { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Delete { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DeviceStatus { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// DeviceStatusAlarm matches DeviceStatus in size and content, so a status change shown
            /// only by swapping these two images draws nothing different.
            /// </summary>
            public static Image DeviceStatusAlarm { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// The File_ prefix belongs only to the property name. This getter neither reads nor
            /// refers to the File class further down.
            /// </summary>
            public static Image File_Clear { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Help { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image NextStep { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PageDown { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PageUp { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Pause { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PrevStep { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Reset { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Run { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Save { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image TemperatureRef { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UnSelect { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Holds thirty-nine images, all 48 by 48. Most names come as a plain and an _Active pair,
        /// and in every pair both forms build the same blank square.
        /// </summary>
        public static class Channel
        {
            /// <summary>
            /// Barotemer_White builds the same blank 48 by 48 image as Barotemer; the colour in its
            /// name plays no part.
            /// </summary>
            public static Image Barotemer { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Barotemer_White { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Ch_PlusIn { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Ch_PlusIn_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Ch_PlusOut { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Ch_PlusOut_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Clock { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Clock_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// The _Active suffix is not placed the same way across this group. CurrentClamp puts
            /// it before the letter (CurrentClamp_Active_A), while Current_Output puts it after
            /// (Current_Output_A_Active). Anything that finds these properties by building their
            /// names from parts must handle both orders.
            /// </summary>
            public static Image CurrentClamp_A { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image CurrentClamp_Active_A { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image CurrentClamp_Active_B { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image CurrentClamp_B { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Current_Output_A { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Current_Output_A_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Current_Output_B { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Current_Output_B_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// Like the other short names in this group, it returns a 48 by 48 blank image, the
            /// same as its _Active partner.
            /// </summary>
            public static Image DP { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DP_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image EPA { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image EPA_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image EPB { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image EPB_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// Shares its name with Application.FF, which is 96 by 96. The enclosing class alone
            /// decides which size a caller gets.
            /// </summary>
            public static Image FF { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image FF_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Hart_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Input { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Input_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Output { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Output_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PA { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PA_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image SW { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image SW_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image VOut { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image VOut_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// Names beginning in lower case, such as mAOut and mVIn, stay exactly as written. C#
            /// member names are case-sensitive, so a caller writing MAOut would not compile against
            /// this class.
            /// </summary>
            public static Image mAOut { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image mAOut_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image mVIn { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image mVIn_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// These four have the fewest pixels of any group: 16 × 16 = 256 pixels, or 1,024 bytes per
        /// read. Each indicator is a separate blank image of the same size.
        /// </summary>
        public static class ChannelIndicators
        {
            public static Image Filter { get { return ThemeResourceManager.Placeholder(16, 16); } }
            public static Image LoopPower { get { return ThemeResourceManager.Placeholder(16, 16); } }
            public static Image Scale { get { return ThemeResourceManager.Placeholder(16, 16); } }
            public static Image Tare { get { return ThemeResourceManager.Placeholder(16, 16); } }
        }

        /// <summary>
        /// Holds forty-one images, all 32 by 32, at 4,096 bytes each per read. Inside
        /// ImagesManager, the name Control means this nested class and hides any type named Control
        /// from an imported namespace. Code added to ImagesManager that needs such a type must
        /// write its namespace in full.
        /// </summary>
        public static class Control
        {
            public static Image Button { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Button_Active { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Candidate_Close { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Candidate_Collapse { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Candidate_Expand { get { return ThemeResourceManager.Placeholder(32, 32); } }
            /// <summary>
            /// The Checked and UnChecked forms for check boxes, lists and radios all build the same
            /// blank 32 by 32 image, so the checked state can't be told from the image alone.
            /// </summary>
            public static Image CheckBox_Checked { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image CheckBox_UnChecked { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Colon { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Delete { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image DeleteActive { get { return ThemeResourceManager.Placeholder(32, 32); } }
            /// <summary>
            /// Each keyboard mode (Lowercase, Uppercase, Symbol, Symbol2nd) has several variants:
            /// plain, Active, Disable and _Language forms. Every variant is the same 32 by 32 blank
            /// image, so the keyboard's mode and state are not visible from these images.
            /// </summary>
            public static Image FullKeyboard_Lowercase { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_LowercaseActive { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_LowercaseActive_Language { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_LowercaseDisable { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_Lowercase_Language { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_Symbol { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_Symbol2nd { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_Symbol2ndActive { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_Symbol2ndActive_Language { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_Symbol2nd_Language { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_SymbolActive { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_SymbolActive_Language { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_SymbolDisable { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_Symbol_Language { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_Uppercase { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_UppercaseActive { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_UppercaseActive_Language { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_UppercaseDisable { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image FullKeyboard_Uppercase_Language { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image List_Checked { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image List_UnChecked { get { return ThemeResourceManager.Placeholder(32, 32); } }
            /// <summary>
            /// On, Off, On_Readonly and Off_Readonly give four identical 32 by 32 images, so a
            /// switch drawn from them looks the same in every state.
            /// </summary>
            public static Image Off { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Off_Readonly { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image On { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image On_Readonly { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Point_Active { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Point_Normal { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Radio_Checked { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image Radio_UnChecked { get { return ThemeResourceManager.Placeholder(32, 32); } }
            /// <summary>
            /// SmallPoint_Active and SmallPoint_Normal are the same 32 by 32 as the Point images;
            /// Small in the name does not shrink them.
            /// </summary>
            public static Image SmallPoint_Active { get { return ThemeResourceManager.Placeholder(32, 32); } }
            public static Image SmallPoint_Normal { get { return ThemeResourceManager.Placeholder(32, 32); } }
        }

        /// <summary>
        /// Holds nineteen images at 64 by 64, which is 16,384 bytes of pixels per read. This is the
        /// same size GetImage returns when no embedded resource name ends with the requested name.
        /// </summary>
        public static class ControlCenter
        {
            public static Image ATM { get { return ThemeResourceManager.Placeholder(64, 64); } }
            /// <summary>
            /// Inside ControlCenter, the name Battery means this Image property, not the Battery
            /// class. Code added to this class must write ImagesManager.Battery to reach the class.
            /// </summary>
            public static Image Battery { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image BatteryAbnormal { get { return ThemeResourceManager.Placeholder(64, 64); } }
            /// <summary>
            /// BlueToothConnected, BlueToothOff and BlueToothOn build identical blank images, so
            /// the connection state can't be read from them.
            /// </summary>
            public static Image BlueToothConnected { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image BlueToothOff { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image BlueToothOn { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image Collapse { get { return ThemeResourceManager.Placeholder(64, 64); } }
            /// <summary>
            /// Inside ControlCenter, DateTime names this property and hides System.DateTime. Setup
            /// has a DateTime property of its own with the same effect. Code added to either class
            /// must write System.DateTime in full to use the date type.
            /// </summary>
            public static Image DateTime { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image Ext_Potocol { get { return ThemeResourceManager.Placeholder(64, 64); } }
            /// <summary>
            /// Lock, LockDisabled, Unlock and UnlockDisabled are the same 64 by 64 blank image.
            /// StatusBar.Lock is a separate property at 24 by 24.
            /// </summary>
            public static Image Lock { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image LockDisabled { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image Notify { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image NotifyAlarm { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image SnapShot { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image Temp { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image Unlock { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image UnlockDisabled { get { return ThemeResourceManager.Placeholder(64, 64); } }
            /// <summary>
            /// V24Off and V24On are 64 by 64 here. StatusBar.V24Off is a separate property at 24 by
            /// 24.
            /// </summary>
            public static Image V24Off { get { return ThemeResourceManager.Placeholder(64, 64); } }
            public static Image V24On { get { return ThemeResourceManager.Placeholder(64, 64); } }
        }

        /// <summary>
        /// Holds seven images at 48 by 48. Inside ImagesManager, the name File means this class, so
        /// code added there that needs System.IO.File must write its namespace. Inside Setup, the
        /// name File refers to that class's own File property, which hides this class as well.
        /// </summary>
        public static class File
        {
            public static Image Delete { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DeleteAll { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DeleteMgr { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// File_Delete and Delete are separate properties that return equal-sized blank images.
            /// Each read of either one builds its own bitmap.
            /// </summary>
            public static Image File_Delete { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Save { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image SelectAll { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UnSelectAll { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Holds seventy images, all 48 by 48, at 9,216 bytes each per read. This is the largest
        /// group by count. Every getter calls Placeholder with the same arguments, so changing this
        /// group's size means editing every line in it.
        /// </summary>
        public static class General
        {
            /// <summary>
            /// Some names carry numbers, such as Add222w, Add452w, Button172w, Button402w, Close50w
            /// and Back_48. These numbers play no part in the size. Only Placeholder's arguments
            /// set it, and here they are 48 and 48 in each case.
            /// </summary>
            public static Image Add222w { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Add222w_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Add452w { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Add452w_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image AppHome { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image AutoStep_NextStep { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Back { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image BackNoCircular { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Back_48 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Back_Active_48 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Button172w { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Button172w_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Button402w { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Button402w_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Cancel { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Close50w { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Close50w_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image CustomUnit { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// DecimalAdd1 to DecimalAdd5 and DecimalSub0 to DecimalSub4 are ten separate
            /// properties with identical output. The digit in each name changes nothing in the
            /// bitmap.
            /// </summary>
            public static Image DecimalAdd1 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DecimalAdd2 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DecimalAdd3 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DecimalAdd4 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DecimalAdd5 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DecimalSub0 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DecimalSub1 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DecimalSub2 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DecimalSub3 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DecimalSub4 { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DeleteBlue { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DeleteGray { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DetailArrow { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Disconnect { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Edit { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image EditSmall { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Folder { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image FolderSmall { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image HartHome { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Home { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// HomeHartButtonBackground and its Active form are the same 48 by 48 image as the
            /// other buttons. A background stretched from either one starts from a blank square.
            /// </summary>
            public static Image HomeHartButtonBackground { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image HomeHartButtonBackgroundActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Inverted { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Inverted_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Item { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ItemChecked { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ManaulStepLeftButton { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ManaulStepRightButton { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image NextPage { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Ok { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PrevPage { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ProgressBarUp { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Reset { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image RightArrow { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image SearchStart { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// The _Bottom forms of SearchStart and SearchStop build the same image as the plain
            /// forms; the suffix selects nothing here.
            /// </summary>
            public static Image SearchStart_Bottom { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image SearchStop { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image SearchStop_Bottom { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Send { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image SendNew { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image TrimBackgroud { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image TrimDown { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image TrimDown_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image TrimUp { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image TrimUp_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UnitConverterLeft { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UnitConverterLeftActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UnitConverterRight { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UnitConverterRightActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// Zero, ZeroNew and Zero_Active all build the same 48 by 48 image. Menu.Zero is a
            /// separate property under another class, also 48 by 48.
            /// </summary>
            public static Image Zero { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ZeroNew { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Zero_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Holds two images, both 48 by 48. CalibratorMode and HartMode differ only in name, so a
        /// mode indicator built from them looks the same in either mode.
        /// </summary>
        public static class HART
        {
            public static Image CalibratorMode { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image HartMode { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Holds fourteen images at 96 by 96. Most names here start in lower case, and callers must
        /// match the casing exactly as written.
        /// </summary>
        public static class Instruments
        {
            public static Image IPConverter { get { return ThemeResourceManager.Placeholder(96, 96); } }
            /// <summary>
            /// Although Small is in its name, ValveOpeningGaugeSmall is 96 by 96 like the rest of
            /// the group.
            /// </summary>
            public static Image ValveOpeningGaugeSmall { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image flowmeter { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image pressureDialGauge { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image pressureDigitalGauge { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image pressureSensor { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image pressureSwitch { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image pressureTransmitter { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image sensor { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image signalIsolator { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image taskLoopDisplay { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image temperatureIndicator { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image temperatureSwitch { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image temperatureTransmitter { get { return ThemeResourceManager.Placeholder(96, 96); } }
        }

        /// <summary>
        /// All three images are 480 wide and 2 high, because Placeholder takes width then height.
        /// That is 960 pixels, or 3,840 bytes, per read.
        /// </summary>
        public static class Line
        {
            public static Image BorderLeftRightLine { get { return ThemeResourceManager.Placeholder(480, 2); } }
            /// <summary>
            /// BorderUpDownLine gets the same 480 by 2 as BorderLeftRightLine; the direction in its
            /// name does not swap the arguments.
            /// </summary>
            public static Image BorderUpDownLine { get { return ThemeResourceManager.Placeholder(480, 2); } }
            public static Image TabSeparateLine { get { return ThemeResourceManager.Placeholder(480, 2); } }
        }

        /// <summary>
        /// Holds five images at 96 by 96, matching the Application group's size.
        /// </summary>
        public static class MainScreen
        {
            /// <summary>
            /// Each switch image and its Action form are the same blank square, so an open or
            /// closed switch, with or without action, draws identically.
            /// </summary>
            public static Image SwitchClosed { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image SwitchClosedAction { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image SwitchOpen { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image SwitchOpenAction { get { return ThemeResourceManager.Placeholder(96, 96); } }
            public static Image Tools { get { return ThemeResourceManager.Placeholder(96, 96); } }
        }

        /// <summary>
        /// Holds twenty-seven images at 48 by 48. Inside Menu, the name Setup refers to the Setup
        /// property below, not to the Setup class. Code added here must write ImagesManager.Setup
        /// to reach the class.
        /// </summary>
        public static class Menu
        {
            public static Image Help { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ManaulMenu { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ManaulMenuActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Menu_AutoStep { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Menu_Filter { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// The _Enble forms of Menu_Filter and Scale match their plain forms in size and
            /// content, so an enabled entry looks the same as one that isn't.
            /// </summary>
            public static Image Menu_Filter_Enble { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Menu_Jog { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Menu_Manual { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Menu_Slope { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Menu_SwitchInformation { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image More { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image More_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Process { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Resolution { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Scale { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Scale_Enble { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Search { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image SelfCali { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Service { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Settings { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Setup { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Stop { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// Menu.WireHelp is 48 by 48, while Application.WireHelp is 96 by 96. The two are
            /// distinct properties.
            /// </summary>
            public static Image WireHelp { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Zero { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// menuModuleInformation, menuStatistic and menuStatisticOn start in lower case, unlike
            /// the rest of this group, and callers must write them that way.
            /// </summary>
            public static Image menuModuleInformation { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image menuStatistic { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image menuStatisticOn { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Holds eleven images, all 48 by 48: icons, backgrounds and buttons alike. Inside
        /// ImagesManager, the name Message means this class.
        /// </summary>
        public static class Message
        {
            public static Image Error { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ISplashBackground { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ISplashBackgroundNoLine { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Info { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PopBbackground { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// PopBtn_240w and PopBtn_480w, with their Active forms, are all 48 by 48; the widths
            /// in their names are not used.
            /// </summary>
            public static Image PopBtn_240w { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PopBtn_240w_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PopBtn_480w { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PopBtn_480w_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Question { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Warning { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Holds two images at 48 by 48. Config and ConfigSelect build identical blank squares.
        /// </summary>
        public static class SDC
        {
            public static Image Config { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ConfigSelect { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Holds twenty-four images at 48 by 48. Within Setup, the File property hides the File
        /// class and the DateTime property hides System.DateTime. Code added to this class must
        /// qualify both names to reach those types.
        /// </summary>
        public static class Setup
        {
            public static Image CalDD { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image CalDD_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Calibrate { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Communication { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image CustomLanguage { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DataManage_SnapshotIcon { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image DateTime { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image FactoryReset { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image File { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image File_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Language { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Maintenance { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Personalization { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PowerManager { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// ProgressBar, ProgressBarGreen, ProgressBarGreenBack and ProgressBarSolid are four
            /// separate reads of the same blank 48 by 48 image.
            /// </summary>
            public static Image ProgressBar { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ProgressBarGreen { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ProgressBarGreenBack { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ProgressBarSolid { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Service { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Sound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image SystemInfo { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Update { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// VolumeDown and VolumeUp build identical images, so only the caller's placement tells
            /// them apart.
            /// </summary>
            public static Image VolumeDown { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image VolumeUp { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Holds twenty-five images at 24 by 24, which is 576 pixels, or 2,304 bytes, per read.
        /// </summary>
        public static class StatusBar
        {
            public static Image BlueToothDisable { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image Bluetooth { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image BluetoothConnected { get { return ThemeResourceManager.Placeholder(24, 24); } }
            /// <summary>
            /// The ExtA and ExtB sets mirror each other with seven images each, using the same
            /// suffixes. All fourteen are the same blank 24 by 24 image, so Active, Alarm, Clamp
            /// and output states are not visible from them.
            /// </summary>
            public static Image ExtASmall { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtASmallActive { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtASmallActive_Clamp { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtASmallActive_output { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtASmallAlarm { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtASmall_Clamp { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtASmall_output { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtBSmall { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtBSmallActive { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtBSmallActive_Clamp { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtBSmallActive_output { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtBSmallAlarm { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtBSmall_Clamp { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtBSmall_output { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtComA { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtComB { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtFieldbusSmall { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image ExtFieldbusSmall_Active { get { return ThemeResourceManager.Placeholder(24, 24); } }
            /// <summary>
            /// Shares its name with ControlCenter.Lock, which is 64 by 64. The class written before
            /// the name alone decides which size a caller gets.
            /// </summary>
            public static Image Lock { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image NotifyCenter { get { return ThemeResourceManager.Placeholder(24, 24); } }
            public static Image NotifyCenterActive { get { return ThemeResourceManager.Placeholder(24, 24); } }
            /// <summary>
            /// StatusBar.V24Off is a separate property from ControlCenter.V24Off and is built at 24
            /// by 24 rather than 64 by 64.
            /// </summary>
            public static Image V24Off { get { return ThemeResourceManager.Placeholder(24, 24); } }
        }

        /// <summary>
        /// Holds forty-five images, all 48 by 48. The corner pieces (TopLeft, TopRight, BottomLeft,
        /// BottomRight) are identical blank squares, so a shape assembled from them shows no
        /// rounded corners.
        /// </summary>
        public static class Window
        {
            public static Image ButtonRoundRect_BottomLeft { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ButtonRoundRect_BottomRight { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ButtonRoundRect_TopLeft { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ButtonRoundRect_TopRight { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ListOptionsItem_Left { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ListOptionsItem_LeftActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ListOptionsItem_Middle { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ListOptionsItem_MiddleActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ListOptionsItem_Right { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image ListOptionsItem_RightActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PanelRoundRect_BottomLeft { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PanelRoundRect_BottomRight { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PanelRoundRect_TopLeft { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image PanelRoundRect_TopRight { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// Each Radio corner set (Active, Checked and plain) builds the same image, so a radio
            /// drawn from these pieces looks alike when active, checked or neither.
            /// </summary>
            public static Image Radio_ActiveBottomLeftRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_ActiveBottomRightRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_ActiveTopLeftRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_ActiveTopRightRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_BottomLeftRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_BottomRightRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_CheckedBottomLeftRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_CheckedBottomRightRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_CheckedTopLeftRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_CheckedTopRightRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_TopLeftRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Radio_TopRightRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image RoundButton { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image RoundButton_Active { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image RoundRect_BottomLeftRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image RoundRect_BottomRightRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image RoundRect_TopLeftRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image RoundRect_TopRightRound { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// The Left, Middle and Right tab pieces and their Active forms are all 48 by 48. The
            /// middle piece is no wider than the ends.
            /// </summary>
            public static Image Tab_Left { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Tab_LeftActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Tab_Middle { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Tab_MiddleActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Tab_Right { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image Tab_RightActive { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UpDownLabel_ActiveBackImage { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UpDownLabel_BackImage { get { return ThemeResourceManager.Placeholder(48, 48); } }
            /// <summary>
            /// The Black and Gray arrows and DashLine are the same blank square as the rest;
            /// neither colour nor shape from the names is drawn.
            /// </summary>
            public static Image UpDownLabel_BlackDown { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UpDownLabel_BlackUp { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UpDownLabel_DashLine { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UpDownLabel_GrayDown { get { return ThemeResourceManager.Placeholder(48, 48); } }
            public static Image UpDownLabel_GrayUp { get { return ThemeResourceManager.Placeholder(48, 48); } }
        }

        /// <summary>
        /// Holds seventeen images at 480 by 400, the largest size here: 192,000 pixels, or 768,000
        /// bytes, per read. Since each read allocates afresh, keeping the returned image while it
        /// is drawn and disposing it afterwards avoids building another copy on every access.
        /// </summary>
        public static class Wiring
        {
            public static Image BackGroundNormal { get { return ThemeResourceManager.Placeholder(480, 400); } }
            /// <summary>
            /// The Big forms of BackGroundNormal and BackGroundSelected are no bigger than the
            /// plain forms; each is 480 by 400.
            /// </summary>
            public static Image BackGroundNormalBig { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image BackGroundSelected { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image BackGroundSelectedBig { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image Communicator { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image DifferetailZero { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image ExtPIntR { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image ExtPIntR_Loop_thumb { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image FieldbusWireHelp { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image HART_EPER_Two { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image HART_EPER_Two_Actived { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image HART_IPIR { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image HART_IPIR_Actived { get { return ThemeResourceManager.Placeholder(480, 400); } }
            /// <summary>
            /// HART_IPIR_Small is the same 480 by 400 as HART_IPIR; Small in the name does not
            /// reduce it.
            /// </summary>
            public static Image HART_IPIR_Small { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image HART_Valve { get { return ThemeResourceManager.Placeholder(480, 400); } }
            public static Image HART_Valve_Actived { get { return ThemeResourceManager.Placeholder(480, 400); } }
            /// <summary>
            /// Valve and HART_Valve are separate properties that both build a blank 480 by 400
            /// image.
            /// </summary>
            public static Image Valve { get { return ThemeResourceManager.Placeholder(480, 400); } }
        }
    }
}
