/*
 * Fills the payload with the Connect component's consultation data before running the base screen
 * load.
 */
using UnityEngine;

public class StartConsultCustomButton : CustomButton
{
   public override void LoadScreen()
   {
      payload = GetComponent<Connect>().consultCard.consultationData;

      base.LoadScreen();
   }
}
