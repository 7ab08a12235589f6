/*
 * Builds one static table of DALI command descriptors, which the rest of the program reads through
 * DaliCommandIDs.DataList. The static constructor fills the list once, in declaration order, with
 * one DaliCommand per entry. Each entry carries a display name, a category string in TypeName, the
 * raw CommandData byte, flags for DTR use, reply, repetition and an attached value, and, for the
 * AppExt categories, a GearType. A second pass then derives SystemId for every entry. Most entries
 * keep their CommandData, SPECIAL entries are renumbered upward from 256 in list order, and the
 * entry named DAPC is moved to 999. The ids therefore depend on both the table's content and the
 * order of its entries.
 */
using System.Collections.Generic;
using NORMEMEX.ViewModels;

namespace NORMEMEX.Common.Devices.DALI
{
    /// <summary>
    /// Holds no instance state: all of its content lives in the static DataList, so there is no
    /// reason to create an instance. Consumers depend on the list being filled by the static
    /// constructor before their first read, which the C# runtime guarantees for any access to a
    /// static member of this class.
    /// </summary>
    public class DaliCommandIDs
    {
        /// <summary>
        /// Public, static and mutable, so every reader shares the same list and the same
        /// DaliCommand objects. Entries are not unique by Name: QUERY FEATURES, QUERY FAILURE
        /// STATUS, QUERY OPERATING MODE and QUERY EXTENDED VERSION NUMBER each appear under more
        /// than one TypeName. They are not unique by CommandData either, because the AppExtDT1,
        /// AppExtDT6 and AppExtDT8 ranges all reuse values from 224 upward. The list index does not
        /// equal CommandData, since the command numbers have gaps such as 13 to 15 and 38 to 41.
        /// </summary>
        public static List<DaliCommand> DataList;

        /// <summary>
        /// Runs once per application domain, before the first access to DataList. It works in two
        /// phases. First it builds every descriptor with its fixed CommandData and flags. Then it
        /// walks the finished list to assign SystemId. The second phase reads TypeName and Name, so
        /// both must already be set on every entry when the loop starts, which is why the
        /// assignment comes after the list initializer and not inside it.
        /// </summary>
        static DaliCommandIDs()
        {
            // Entries are grouped by TypeName. The DALI+IAP entries have every flag false except
            // DAPC, which has WithValue set. Every DALI+CONFIG entry has SendTwice set. Every
            // DALI+QUERY entry has WithAnswer set and SendTwice clear. The AppExtDT1, AppExtDT6
            // and AppExtDT8 entries set GearType to SELF_CONTAINED_EMERGENCY, LED_LAMP and COLOUR
            // respectively, and this is the field that tells apart entries sharing a CommandData
            // such as 224. Every SPECIAL entry has WithValue set. Inserting or moving a SPECIAL
            // entry changes the SystemId of every later SPECIAL entry.
            DataList = new List<DaliCommand>
            {
                new DaliCommand { Name = "OFF", TypeName = "DALI+IAP", CommandData = 0, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "UP", TypeName = "DALI+IAP", CommandData = 1, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "DOWN", TypeName = "DALI+IAP", CommandData = 2, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "STEP UP", TypeName = "DALI+IAP", CommandData = 3, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "STEP DOWN", TypeName = "DALI+IAP", CommandData = 4, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "RECALL MAX LEVEL", TypeName = "DALI+IAP", CommandData = 5, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "RECALL MIN LEVEL", TypeName = "DALI+IAP", CommandData = 6, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "STEP DOWN AND OFF", TypeName = "DALI+IAP", CommandData = 7, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "ON AND STEP UP", TypeName = "DALI+IAP", CommandData = 8, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "ENABLE DIRECT ARC POWER CONTROL SEQUENCE", TypeName = "DALI+IAP", CommandData = 9, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO LAST ACTIVE LEVEL", TypeName = "DALI+IAP", CommandData = 10, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "CONTINUES UP", TypeName = "DALI+IAP", CommandData = 11, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "CONTINUES DOWN", TypeName = "DALI+IAP", CommandData = 12, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 0", TypeName = "DALI+IAP", CommandData = 16, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 1", TypeName = "DALI+IAP", CommandData = 17, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 2", TypeName = "DALI+IAP", CommandData = 18, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 3", TypeName = "DALI+IAP", CommandData = 19, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 4", TypeName = "DALI+IAP", CommandData = 20, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 5", TypeName = "DALI+IAP", CommandData = 21, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 6", TypeName = "DALI+IAP", CommandData = 22, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 7", TypeName = "DALI+IAP", CommandData = 23, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 8", TypeName = "DALI+IAP", CommandData = 24, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 9", TypeName = "DALI+IAP", CommandData = 25, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 10", TypeName = "DALI+IAP", CommandData = 26, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 11", TypeName = "DALI+IAP", CommandData = 27, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 12", TypeName = "DALI+IAP", CommandData = 28, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 13", TypeName = "DALI+IAP", CommandData = 29, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 14", TypeName = "DALI+IAP", CommandData = 30, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "GO TO SCENE 15", TypeName = "DALI+IAP", CommandData = 31, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "RESET", TypeName = "DALI+CONFIG", CommandData = 32, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "STORE ACTUAL LEVEL IN DTR0", TypeName = "DALI+CONFIG", CommandData = 33, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SAVE PERSISTENT VARIABLES", TypeName = "DALI+CONFIG", CommandData = 34, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET OPERATING MODE (DTR0)", TypeName = "DALI+CONFIG", CommandData = 35, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "RESET MEMORY BANK (DTR0)", TypeName = "DALI+CONFIG", CommandData = 36, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "IDENTIFY DEVICE", TypeName = "DALI+CONFIG", CommandData = 37, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET MAX LEVEL (DTR0)", TypeName = "DALI+CONFIG", CommandData = 42, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET MIN LEVEL (DTR0)", TypeName = "DALI+CONFIG", CommandData = 43, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SYSTEM FAILURE LEVEL (DTR0)", TypeName = "DALI+CONFIG", CommandData = 44, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET POWER ON LEVEL (DTR0)", TypeName = "DALI+CONFIG", CommandData = 45, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET FADE TIME (DTR0)", TypeName = "DALI+CONFIG", CommandData = 46, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET FADE RATE (DTR0)", TypeName = "DALI+CONFIG", CommandData = 47, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET EXTENDED FADE TIME (DTR0)", TypeName = "DALI+CONFIG", CommandData = 48, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE0 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 64, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE1 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 65, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE2 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 66, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE3 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 67, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE4 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 68, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE5 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 69, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE6 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 70, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE7 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 71, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE8 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 72, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE9 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 73, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE10 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 74, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE11 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 75, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE12 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 76, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE13 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 77, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE14 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 78, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SCENE15 (DTR0)", TypeName = "DALI+CONFIG", CommandData = 79, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE0", TypeName = "DALI+CONFIG", CommandData = 80, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE1", TypeName = "DALI+CONFIG", CommandData = 81, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE2", TypeName = "DALI+CONFIG", CommandData = 82, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE3", TypeName = "DALI+CONFIG", CommandData = 83, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE4", TypeName = "DALI+CONFIG", CommandData = 84, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE5", TypeName = "DALI+CONFIG", CommandData = 85, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE6", TypeName = "DALI+CONFIG", CommandData = 86, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE7", TypeName = "DALI+CONFIG", CommandData = 87, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE8", TypeName = "DALI+CONFIG", CommandData = 88, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE9", TypeName = "DALI+CONFIG", CommandData = 89, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE10", TypeName = "DALI+CONFIG", CommandData = 90, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE11", TypeName = "DALI+CONFIG", CommandData = 91, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE12", TypeName = "DALI+CONFIG", CommandData = 92, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE13", TypeName = "DALI+CONFIG", CommandData = 93, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE14", TypeName = "DALI+CONFIG", CommandData = 94, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM SCENE15", TypeName = "DALI+CONFIG", CommandData = 95, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 0", TypeName = "DALI+CONFIG", CommandData = 96, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 1", TypeName = "DALI+CONFIG", CommandData = 97, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 2", TypeName = "DALI+CONFIG", CommandData = 98, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 3", TypeName = "DALI+CONFIG", CommandData = 99, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 4", TypeName = "DALI+CONFIG", CommandData = 100, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 5", TypeName = "DALI+CONFIG", CommandData = 101, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 6", TypeName = "DALI+CONFIG", CommandData = 102, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 7", TypeName = "DALI+CONFIG", CommandData = 103, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 8", TypeName = "DALI+CONFIG", CommandData = 104, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 9", TypeName = "DALI+CONFIG", CommandData = 105, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 10", TypeName = "DALI+CONFIG", CommandData = 106, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 11", TypeName = "DALI+CONFIG", CommandData = 107, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 12", TypeName = "DALI+CONFIG", CommandData = 108, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 13", TypeName = "DALI+CONFIG", CommandData = 109, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 14", TypeName = "DALI+CONFIG", CommandData = 110, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ADD TO GROUP 15", TypeName = "DALI+CONFIG", CommandData = 111, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 0", TypeName = "DALI+CONFIG", CommandData = 112, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 1", TypeName = "DALI+CONFIG", CommandData = 113, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 2", TypeName = "DALI+CONFIG", CommandData = 114, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 3", TypeName = "DALI+CONFIG", CommandData = 115, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 4", TypeName = "DALI+CONFIG", CommandData = 116, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 5", TypeName = "DALI+CONFIG", CommandData = 117, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 6", TypeName = "DALI+CONFIG", CommandData = 118, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 7", TypeName = "DALI+CONFIG", CommandData = 119, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 8", TypeName = "DALI+CONFIG", CommandData = 120, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 9", TypeName = "DALI+CONFIG", CommandData = 121, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 10", TypeName = "DALI+CONFIG", CommandData = 122, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 11", TypeName = "DALI+CONFIG", CommandData = 123, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 12", TypeName = "DALI+CONFIG", CommandData = 124, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 13", TypeName = "DALI+CONFIG", CommandData = 125, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 14", TypeName = "DALI+CONFIG", CommandData = 126, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "REMOVE FROM GROUP 15", TypeName = "DALI+CONFIG", CommandData = 127, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "SET SHORT ADDRESS (DTR0)", TypeName = "DALI+CONFIG", CommandData = 128, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "ENABLE WRITE MEMORY", TypeName = "DALI+CONFIG", CommandData = 129, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false },
                new DaliCommand { Name = "QUERY STATUS", TypeName = "DALI+QUERY", CommandData = 144, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY CONTROL GEAR PRESENT", TypeName = "DALI+QUERY", CommandData = 145, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY LAMP FAILURE", TypeName = "DALI+QUERY", CommandData = 146, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY LAMP POWER ON", TypeName = "DALI+QUERY", CommandData = 147, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY LIMIT ERROR", TypeName = "DALI+QUERY", CommandData = 148, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY RESET STATE", TypeName = "DALI+QUERY", CommandData = 149, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY MISSING SHORT ADDRESS", TypeName = "DALI+QUERY", CommandData = 150, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY VERSION NUMBER", TypeName = "DALI+QUERY", CommandData = 151, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY CONTENT DTR0", TypeName = "DALI+QUERY", CommandData = 152, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY DEVICE TYPE", TypeName = "DALI+QUERY", CommandData = 153, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY PHYSICAL MINIMUM", TypeName = "DALI+QUERY", CommandData = 154, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY POWER FAILURE", TypeName = "DALI+QUERY", CommandData = 155, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY CONTENT DTR1", TypeName = "DALI+QUERY", CommandData = 156, WithDTR0 = false, WithDTR1 = true, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY CONTENT DTR2", TypeName = "DALI+QUERY", CommandData = 157, WithDTR0 = false, WithDTR1 = false, WithDTR2 = true, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY OPERATING MODE", TypeName = "DALI+QUERY", CommandData = 158, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY LIGHT SOURCE TYPE", TypeName = "DALI+QUERY", CommandData = 159, WithDTR0 = true, WithDTR1 = true, WithDTR2 = true, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY ACTUAL LEVEL", TypeName = "DALI+QUERY", CommandData = 160, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY MAX LEVEL", TypeName = "DALI+QUERY", CommandData = 161, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY MIN LEVEL", TypeName = "DALI+QUERY", CommandData = 162, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY POWER ON LEVEL", TypeName = "DALI+QUERY", CommandData = 163, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SYSTEM FAILURE LEVEL", TypeName = "DALI+QUERY", CommandData = 164, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY FADE TIME AND FADE RATE", TypeName = "DALI+QUERY", CommandData = 165, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY MANUFACTURE SPECIFIC MODE", TypeName = "DALI+QUERY", CommandData = 166, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY NEXT DEVICE TYPE", TypeName = "DALI+QUERY", CommandData = 167, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY EXTENDED FADE TIME", TypeName = "DALI+QUERY", CommandData = 168, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY CONTROL GEAR FAILURE", TypeName = "DALI+QUERY", CommandData = 170, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 0 LEVEL", TypeName = "DALI+QUERY", CommandData = 176, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 1 LEVEL", TypeName = "DALI+QUERY", CommandData = 177, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 2 LEVEL", TypeName = "DALI+QUERY", CommandData = 178, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 3 LEVEL", TypeName = "DALI+QUERY", CommandData = 179, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 4 LEVEL", TypeName = "DALI+QUERY", CommandData = 180, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 5 LEVEL", TypeName = "DALI+QUERY", CommandData = 181, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 6 LEVEL", TypeName = "DALI+QUERY", CommandData = 182, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 7 LEVEL", TypeName = "DALI+QUERY", CommandData = 183, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 8 LEVEL", TypeName = "DALI+QUERY", CommandData = 184, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 9 LEVEL", TypeName = "DALI+QUERY", CommandData = 185, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 10 LEVEL", TypeName = "DALI+QUERY", CommandData = 186, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 11 LEVEL", TypeName = "DALI+QUERY", CommandData = 187, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 12 LEVEL", TypeName = "DALI+QUERY", CommandData = 188, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 13 LEVEL", TypeName = "DALI+QUERY", CommandData = 189, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 14 LEVEL", TypeName = "DALI+QUERY", CommandData = 190, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY SCENE 15 LEVEL", TypeName = "DALI+QUERY", CommandData = 191, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY GROUPS 0 TO 7", TypeName = "DALI+QUERY", CommandData = 192, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY GROUPS 8 TO 15", TypeName = "DALI+QUERY", CommandData = 193, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY RANDOM ADDRESS H", TypeName = "DALI+QUERY", CommandData = 194, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY RANDOM ADDRESS M", TypeName = "DALI+QUERY", CommandData = 195, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "QUERY RANDOM ADDRESS L", TypeName = "DALI+QUERY", CommandData = 196, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "READ MEMORY LOCATION (DTR1/DTR0)", TypeName = "DALI+QUERY", CommandData = 197, WithDTR0 = true, WithDTR1 = true, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false },
                new DaliCommand { Name = "REST", TypeName = "AppExtDT1", CommandData = 224, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "INHIBIT", TypeName = "AppExtDT1", CommandData = 225, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "RE LIGHT OR RESET INHIBIT", TypeName = "AppExtDT1", CommandData = 226, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "REQUEST FUNCTION TEST", TypeName = "AppExtDT1", CommandData = 227, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "REQUEST DURATION TEST", TypeName = "AppExtDT1", CommandData = 228, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "STOP TEST", TypeName = "AppExtDT1", CommandData = 229, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "RESET FUNCTION TEST DONE FLAG", TypeName = "AppExtDT1", CommandData = 230, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "RESET DURATION TEST DONE FLAG", TypeName = "AppExtDT1", CommandData = 231, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "RESET LAMP TIME", TypeName = "AppExtDT1", CommandData = 232, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "STORE EMERGENCY LEVEL", TypeName = "AppExtDT1", CommandData = 233, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "STORE TEST DELAY TIME HIGH BYTE", TypeName = "AppExtDT1", CommandData = 234, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "STORE TEST DELAY TIME LOW BYTE", TypeName = "AppExtDT1", CommandData = 235, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "STORE FUNCTION TEST INTERVAL", TypeName = "AppExtDT1", CommandData = 236, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "STORE DURATION TEST INTERVAL", TypeName = "AppExtDT1", CommandData = 237, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "STORE TEST EXECUTION TIMEOUT", TypeName = "AppExtDT1", CommandData = 238, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "STORE PROLONG TIME", TypeName = "AppExtDT1", CommandData = 239, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "START IDENTIFICATION", TypeName = "AppExtDT1", CommandData = 240, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "SELECTED VARIABLE", TypeName = "AppExtDT1", CommandData = 242, WithDTR0 = true, WithDTR1 = true, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY DURATION TEST RESULT", TypeName = "AppExtDT1", CommandData = 243, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY LAMP EMERGENCY TIME", TypeName = "AppExtDT1", CommandData = 244, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY LAMP TOTAL OPERATION TIME", TypeName = "AppExtDT1", CommandData = 245, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY EMERGENCY LEVEL", TypeName = "AppExtDT1", CommandData = 246, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY EMERGENCY PHYSICAL MIN LEVEL", TypeName = "AppExtDT1", CommandData = 247, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY EMERGENCY PHYSICAL MAX LEVEL", TypeName = "AppExtDT1", CommandData = 248, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY RATED DURATION", TypeName = "AppExtDT1", CommandData = 249, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY EMERGENCY MODE", TypeName = "AppExtDT1", CommandData = 250, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY FEATURES", TypeName = "AppExtDT1", CommandData = 251, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY FAILURE STATUS", TypeName = "AppExtDT1", CommandData = 252, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "QUERY EMERGENCY STATUS", TypeName = "AppExtDT1", CommandData = 253, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "PERFORM SELECTED FUNCTION", TypeName = "AppExtDT1", CommandData = 254, WithDTR0 = true, WithDTR1 = true, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.SELF_CONTAINED_EMERGENCY },
                new DaliCommand { Name = "REFERENCE SYSTEM POWER", TypeName = "AppExtDT6", CommandData = 224, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "ENABLE CURRENT PROTECTOR", TypeName = "AppExtDT6", CommandData = 225, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "DISABLE CURRENT PROTECTOR", TypeName = "AppExtDT6", CommandData = 226, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "SELECT DIMMING CURVE", TypeName = "AppExtDT6", CommandData = 227, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "STORE DTR AS FAST FADE TIME (DTR0)", TypeName = "AppExtDT6", CommandData = 228, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY GEAR TYPE", TypeName = "AppExtDT6", CommandData = 237, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY DIMMING CURVE", TypeName = "AppExtDT6", CommandData = 238, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY POSSIBLE OPERATING MODES", TypeName = "AppExtDT6", CommandData = 239, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY FEATURES", TypeName = "AppExtDT6", CommandData = 240, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY FAILURE STATUS", TypeName = "AppExtDT6", CommandData = 241, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY SHORT CIRCUIT", TypeName = "AppExtDT6", CommandData = 242, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY OPEN CIRCUIT", TypeName = "AppExtDT6", CommandData = 243, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY LOAD DECREASE", TypeName = "AppExtDT6", CommandData = 244, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY LOAD INCREASE", TypeName = "AppExtDT6", CommandData = 245, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY CURRENT PROTECTOR ACTIVE", TypeName = "AppExtDT6", CommandData = 246, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY THERMAL SHUTDOWN", TypeName = "AppExtDT6", CommandData = 247, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY THERMAL OVERLOAD", TypeName = "AppExtDT6", CommandData = 248, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY REFERENCE RUNNING", TypeName = "AppExtDT6", CommandData = 249, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY REFERENCE MEASUREMENT FAILED", TypeName = "AppExtDT6", CommandData = 250, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY CURRENT PROTECTOR ENABLED", TypeName = "AppExtDT6", CommandData = 251, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY OPERATING MODE", TypeName = "AppExtDT6", CommandData = 252, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY FAST FADE TIME", TypeName = "AppExtDT6", CommandData = 253, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY MIN FAST FADE TIME", TypeName = "AppExtDT6", CommandData = 254, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "QUERY EXTENDED VERSION NUMBER", TypeName = "AppExtDT6", CommandData = 255, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.LED_LAMP },
                new DaliCommand { Name = "SET TEMPORARY x COORDINATE", TypeName = "AppExtDT8", CommandData = 224, WithDTR0 = true, WithDTR1 = true, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "SET TEMPORARY y COORDINATE", TypeName = "AppExtDT8", CommandData = 225, WithDTR0 = true, WithDTR1 = true, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "ACTIVATE", TypeName = "AppExtDT8", CommandData = 226, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "x COORDINATE STEP UP", TypeName = "AppExtDT8", CommandData = 227, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "x COORDINATE STEP DOWN", TypeName = "AppExtDT8", CommandData = 228, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "y COORDINATE STEP UP", TypeName = "AppExtDT8", CommandData = 229, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "y COORDINATE STEP DOWN", TypeName = "AppExtDT8", CommandData = 230, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "SET TEMPORARY COLOUR TEMPERATURE Tc (DTR0/DTR1)", TypeName = "AppExtDT8", CommandData = 231, WithDTR0 = true, WithDTR1 = true, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "COLOUR TEMPERATURE Tc STEP COOLER", TypeName = "AppExtDT8", CommandData = 232, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "COLOUR TEMPERATURE Tc STEP WARMER", TypeName = "AppExtDT8", CommandData = 233, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "SET TEMPORARY PRIMARY N DIM LEVEL (DTR0/DTR1/DTR2)", TypeName = "AppExtDT8", CommandData = 234, WithDTR0 = true, WithDTR1 = true, WithDTR2 = true, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "SET TEMPORARY RGB DIM LEVEL (DTR0/DTR1/DTR2)", TypeName = "AppExtDT8", CommandData = 235, WithDTR0 = true, WithDTR1 = true, WithDTR2 = true, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "SET TEMPORARY WAF DIM LEVEL (DTR0/DTR1/DTR2)", TypeName = "AppExtDT8", CommandData = 236, WithDTR0 = true, WithDTR1 = true, WithDTR2 = true, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "SET TEMPORARY RGBWAF CONTROL", TypeName = "AppExtDT8", CommandData = 237, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "COPY REPORT TO TEMPORARY", TypeName = "AppExtDT8", CommandData = 238, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "STORE TY PRIMARY N (DTR0/DTR1/DTR2)", TypeName = "AppExtDT8", CommandData = 240, WithDTR0 = true, WithDTR1 = true, WithDTR2 = true, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "STORE xy COORDINATE PRIMARY N", TypeName = "AppExtDT8", CommandData = 241, WithDTR0 = false, WithDTR1 = false, WithDTR2 = true, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "STORE COLOUR TEMPERATURE Tc LIMIT (DTR0/DTR1/DTR2)", TypeName = "AppExtDT8", CommandData = 242, WithDTR0 = true, WithDTR1 = true, WithDTR2 = true, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "STORE GEAR (FEATURES/STATUS)", TypeName = "AppExtDT8", CommandData = 243, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "ASSIGN COLOUR TO LINKED CHANNEL (DTR0)", TypeName = "AppExtDT8", CommandData = 245, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "START AUTO CALIBRATION", TypeName = "AppExtDT8", CommandData = 246, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "QUERY GEAR (FEATURES/STATUS)", TypeName = "AppExtDT8", CommandData = 247, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "QUERY COLOUR STATUS", TypeName = "AppExtDT8", CommandData = 248, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "QUERY COLOUR TYPE FEATURES", TypeName = "AppExtDT8", CommandData = 249, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "QUERY COLOUR VALUE", TypeName = "AppExtDT8", CommandData = 250, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "QUERY RGBWAF CONTROL", TypeName = "AppExtDT8", CommandData = 251, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "QUERY ASSIGNED COLOUR", TypeName = "AppExtDT8", CommandData = 252, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "QUERY EXTENDED VERSION NUMBER", TypeName = "AppExtDT8", CommandData = 255, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = false, GearType = DaliDevType.DevTypeEnumeration.COLOUR },
                new DaliCommand { Name = "TERMINATE", TypeName = "SPECIAL", CommandData = 161, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "DTR0", TypeName = "SPECIAL", CommandData = 163, WithDTR0 = true, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "INITIALISE", TypeName = "SPECIAL", CommandData = 165, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = true },
                new DaliCommand { Name = "RANDOMISE", TypeName = "SPECIAL", CommandData = 167, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = true, WithValue = true },
                new DaliCommand { Name = "COMPARE", TypeName = "SPECIAL", CommandData = 169, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "WITHDRAW", TypeName = "SPECIAL", CommandData = 171, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "PING", TypeName = "SPECIAL", CommandData = 173, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "SEARCH ADDR H", TypeName = "SPECIAL", CommandData = 177, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "SEARCH ADDR M", TypeName = "SPECIAL", CommandData = 179, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "SEARCH ADDR L", TypeName = "SPECIAL", CommandData = 181, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "PROGRAM SHORT ADDRESS", TypeName = "SPECIAL", CommandData = 183, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "VERIFY SHORT ADDRESS", TypeName = "SPECIAL", CommandData = 185, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "QUERY SHORT ADDRESS", TypeName = "SPECIAL", CommandData = 187, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "ENABLE DEVICE TYPE", TypeName = "SPECIAL", CommandData = 193, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "DTR1", TypeName = "SPECIAL", CommandData = 195, WithDTR0 = false, WithDTR1 = true, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "DTR2", TypeName = "SPECIAL", CommandData = 197, WithDTR0 = false, WithDTR1 = false, WithDTR2 = true, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "WRITE MEMORY LOCATION (DTR0/DTR1)", TypeName = "SPECIAL", CommandData = 199, WithDTR0 = true, WithDTR1 = true, WithDTR2 = false, WithAnswer = true, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "WRITE MEMORY LOCATION NO REPLY (DTR0/DTR1)", TypeName = "SPECIAL", CommandData = 201, WithDTR0 = true, WithDTR1 = true, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
                new DaliCommand { Name = "DAPC", TypeName = "DALI+IAP", CommandData = 0, WithDTR0 = false, WithDTR1 = false, WithDTR2 = false, WithAnswer = false, SendTwice = false, WithValue = true },
            };

            // Counts only SPECIAL entries, not list positions. Non-SPECIAL entries never advance
            // it, so adding a normal command anywhere leaves every SPECIAL id unchanged.
            int i = 0;
            // Visits entries in the order the initializer declared them, and that order sets the
            // SPECIAL numbering. The loop only sets a property on each existing object and never
            // adds or removes items, so enumerating the list while writing SystemId does not
            // invalidate the enumerator.
            foreach(DaliCommand command in DataList)
            {
                // Ordinal, case-sensitive string equality, so only the exact TypeName "SPECIAL"
                // takes this branch. A SPECIAL entry's CommandData, such as 161 for TERMINATE, can
                // equal that of a query command (161 is also QUERY MAX LEVEL). Keeping CommandData
                // as the id would therefore collide, so these entries get ids from a separate
                // range instead.
                if(command.TypeName == "SPECIAL")
                {
                    // Gives consecutive ids starting at 256, just above the 0 to 255 byte range
                    // that every CommandData in the table occupies, so they cannot clash with ids
                    // taken from CommandData. With the current order, TERMINATE gets 256 (i = 0),
                    // DTR0 257, INITIALISE 258, and so on through the last SPECIAL entry, WRITE
                    // MEMORY LOCATION NO REPLY (DTR0/DTR1), which gets 273 as the eighteenth.
                    command.SystemId = 256+i;
                    // Advances only after use, so the first SPECIAL entry gets exactly 256 and not
                    // 257.
                    i++;
                }
                else
                {
                    // For non-SPECIAL entries the id is the command byte itself, for example 5 for
                    // RECALL MAX LEVEL or 160 for QUERY ACTUAL LEVEL. Because the AppExt
                    // categories reuse CommandData values, several entries end up with the same
                    // SystemId. REST, REFERENCE SYSTEM POWER and SET TEMPORARY x COORDINATE all
                    // get 224, and only TypeName or GearType tells them apart.
                    command.SystemId = command.CommandData;
                }
                // Checked after the if/else on purpose, so it overrides whatever id the branch
                // above produced. DAPC has TypeName DALI+IAP and CommandData 0, so the else branch
                // first gives it 0, the same SystemId as OFF. If this check ran before the branch,
                // that branch would overwrite the special id again. Exactly one entry has this
                // Name, so the override affects only that entry.
                if(command.Name == "DAPC")
                {
                    // Lies outside both 0 to 255 and the 256 to 273 SPECIAL range, so DAPC no
                    // longer shares id 0 with OFF and cannot meet any other computed id unless the
                    // SPECIAL count grows past 743 entries.
                    command.SystemId = 999;
                }
            }
        }
    }
}
