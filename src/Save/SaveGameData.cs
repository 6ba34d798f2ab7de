/*
 * Stores nine level flags that are serialized as XML by SaveUnlockData. FreshGame sets index 0
 * true and indices 1 to 8 false.
 */
namespace FenriTro.Save {
    public class SaveGameData {
        public bool[] levelsLockedArray = new bool[9];

        public void FreshGame() {
            levelsLockedArray[0] = true;
            levelsLockedArray[1] = false;
            levelsLockedArray[2] = false;
            levelsLockedArray[3] = false;
            levelsLockedArray[4] = false;
            levelsLockedArray[5] = false;
            levelsLockedArray[6] = false;
            levelsLockedArray[7] = false;
            levelsLockedArray[8] = false;
        }

    }
}
