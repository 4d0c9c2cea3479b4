/*
 * Static helpers that look up gift templates. CheckLaunchGift maps the stored play-day count onto
 * a seven-day cycle to pick that day's launch gift, and GetGiftByLevel loads a level-count gift
 * keyed by the level number as text.
 */
using UnityEngine;
public class Gift{
    enum GiftType{
        LaunchDay,
        FinishLevels
    }

    public static void CheckLaunchGift(){
        int playDays = PlayerPrefs.GetInt("TotalPlayDay",1);
        
        // With TotalPlayDay 1 the index is 0, with 8 it wraps back to 0 and with 9 it is 1; a
        // missing key counts as day 1.
        int dayIndex = (playDays-1)%7;
        string idString = dayIndex.ToString();
        LaunchGiftTemplate gift = LaunchGiftTemplate.Tem(idString);
        string type = gift.type;

        if (type == "item"){
           // An item gift that is already unlocked is treated as a coin gift.
           if (Singleton<GameManager>.Instance.GetItemLockState(gift.itemKey) == GameManager.LockType.Unlock){
               type = "coin";
            }else{
                return;
            }
        }
    }

    public static void CheckFinishLevelsGift(){
        int count = Singleton<GameManager>.Instance.GetFinishLevelCount();
        switch(count){
            case 12:
                break;
            case 24:
                break;
            case 36:
                break;
            case 48:
                break;
            case 60:
                break;
        }
    }

    public static LevelCountGiftTemplate GetGiftByLevel(int level){
        LevelCountGiftTemplate gift = LevelCountGiftTemplate.Tem(level.ToString());
        return gift;
    }
}
