/*
 * Manages one player's hand in a Unity card game, where the cards are this object's child
 * transforms, so the hand size is always its child count. Selecting and deselecting slide a card
 * along X and add or remove a replay step; discarding re-parents selected cards to the Discarded
 * pile; drawing re-parents deck cards and lays the hand out through ShowCards. Each coroutine
 * wraps its work in Game.AddPauseTask and Game.RemovePauseTask with the same label, so the game
 * can wait for animations to finish. Serialize and Deserialize turn the player state into a
 * Hashtable and back, storing colons in PlayerID as '#'. The avatar methods choose between a
 * sprite and a texture by game mode and pass the chosen picture on to the score and end-game
 * dialogs.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using UnityEngine;

[Serializable]
public class PlayerAI : MonoBehaviour, SerializableGameObject
{
   public int AIHand;
   public int AINeglect;
   public int AINoise;
   public int AIPatience;
   public int AIProfileNumber;
   /// <summary>
   /// Starts as empty, not null, because Serialize writes AIProfileRelevancies with no null
   /// fallback.
   /// </summary>
   public string AIProfileActions = string.Empty;
   public string AIProfileRelevancies = string.Empty;
   public string AIProfileName;
   public string AIProfileSpriteName;
   public int  AIReach;
   /// <summary>
   /// The three avatar widgets are found by scene object name in Awake.
   /// </summary>
   UISprite AvatarSpriteBlack;
   UITexture AvatarTextureBlack;
   UITexture AvatarTextureWhite;
   public bool CardDiscardedInTurn;
   public bool CardPlayedInTurn;
   public string Color;
   public Texture2D DefaultAvatar;
   public GameAI Game;
   public bool MadeFinalMove;
   public int NrSelectedCards;
   public string PlayerID;
   public string ProfileName;
   public int  Rating;
   /// <summary>
   /// Factor applied to card X positions and Y rotations, so the hand layout mirrors for each side.
   /// </summary>
   public int  Side;
   /// <summary>
   /// Five slots, matching the hand limit of 5 in DrawCard. In ShowCards, x is multiplied by Side
   /// and Spacer and y and z are used as they are; for example, slot 0 with Side 1 and Spacer 1.2
   /// lands at x 6.96.
   /// </summary>
   Vector3[] SlotPositions = new Vector3[]{new Vector3(5.8f, 1.6f,-2),new Vector3( 5.8f,1.45f,-1),new Vector3( 5.8f,  1.3f,0),new Vector3( 5.8f, 1.15f,1),new Vector3( 5.8f, 1f,2)};
   /// <summary>
   /// Widened to 1.2 in Awake when the screen is 1136 pixels wide.
   /// </summary>
   float Spacer = 1f;
   GameHubAI GameHub;

   /// <summary>
   /// Caches scene references by object name, so objects named PSpriteBlack, PTextureBlack,
   /// PTextureWhite and GameHub must exist before this runs. Any card counts and turn flags are
   /// also cleared here.
   /// </summary>
   public virtual void Awake() 
   {
        Game = (GameAI)FindObjectOfType(typeof(GameAI));
        NrSelectedCards = 0;
        CardPlayedInTurn = false;
        CardDiscardedInTurn = false;
        MadeFinalMove = false;
        AvatarSpriteBlack = (UISprite)GameObject.Find("PSpriteBlack").GetComponent(typeof(UISprite));
        AvatarTextureBlack = (UITexture)GameObject.Find("PTextureBlack").GetComponent(typeof(UITexture));
        AvatarTextureWhite = (UITexture)GameObject.Find("PTextureWhite").GetComponent(typeof(UITexture));
        GameHub = (GameHubAI)GameObject.Find("GameHub").GetComponent(typeof(GameHubAI));
        if (Screen.currentResolution.width == 1136) Spacer = 1.2f;
   }

   // Public Routines ===============
   public virtual void DeselectCard(GameObject Card)
   {
       CardAI _cardAI = (CardAI)Card.GetComponent(typeof(CardAI));
       // Only a selected card is handled, so NrSelectedCards drops once per card and cannot be
       // decremented twice for the same card.
       if (_cardAI.Selected == true)
       {
           _cardAI.Selected = false; 
           NrSelectedCards--;
           // Returns the card to x 5.8*Side*Spacer, the x of every slot ShowCards uses.
           LeanTween.moveX(Card,5.8f*Side*Spacer,0.7f,new object[]{"useEstimatedTime",false,"ease",LeanTweenType.easeOutCirc});
           // Undoes the replay step that SelectCard added, matched by card name.
           Game.RemoveReplayStep(Card.name);
       }
   }
   
   /// <summary>
   /// Unselected cards pass through DeselectCard without change.
   /// </summary>
   public virtual void DeselectCards()
   {
       foreach (Transform  _child in transform)
       {
           DeselectCard(_child.gameObject);
       }
   }
   
   /// <summary>
   /// Every key read here is checked first, so a set with an absent key changes nothing.
   /// </summary>
   public virtual void Deserialize(Hashtable Props)
   {
       // Exceptions are swallowed, so a failure part way leaves the fields assigned up to that
       // point.
       try {
         if (Game.PropertySetComplete(new string[] {"Position","EulerAngles","Parent","Color","NrSelectedCards","ProfileName",
                "CardPlayedInTurn","CardDiscardedInTurn","MadeFinalMove","AIReach","AIProfileActions","AIProfileNumber","AIProfileName",  
                "AIProfileRelevancies","Side","PlayerID","AIProfileSpriteName"},Props))
         {
                transform.position = Game.String2Vector3((string)Props["Position"]);
                transform.eulerAngles = Game.String2Vector3((string)Props["EulerAngles"]);
                // The parent is resolved by the name Serialize stored.
                GameObject _parent = GameObject.Find ((string)Props["Parent"]);
                transform.parent = _parent.transform;
                Color = Props["Color"].ToString();
                // Serialize stores these as bools, whose string form is "True" or "False".
                MadeFinalMove = Props["MadeFinalMove"].ToString() == "True";
                CardPlayedInTurn = Props["CardPlayedInTurn"].ToString() == "True";
                CardDiscardedInTurn = Props["CardDiscardedInTurn"].ToString() == "True";
                NrSelectedCards = int.Parse(Props["NrSelectedCards"].ToString());
                ProfileName = Props["ProfileName"].ToString();
                Side = int.Parse(Props["Side"].ToString());
                // Turns '#' back into ':', the reverse of Serialize.
                PlayerID = Props["PlayerID"].ToString().Replace("#",":");
                AIProfileNumber = int.Parse(Props["AIProfileNumber"].ToString());
                AIProfileActions = Props["AIProfileActions"].ToString();
                AIProfileName = Props["AIProfileName"].ToString();
                AIProfileSpriteName = Props["AIProfileSpriteName"].ToString();
                AIProfileRelevancies = Props["AIProfileRelevancies"].ToString();
                AIReach = int.Parse(Props["AIReach"].ToString());
                ShowName();
                // The saved sprite is reapplied only for the black player with non-empty profile
                // actions.
                if (AIProfileActions != null && AIProfileActions != string.Empty && Color == "black") SetAvatarPicture(AIProfileSpriteName);
                // Runs only after every field has been restored.
                Game.DetermineMe();
         }
       } catch(Exception ) {}
   }
   
   /// <summary>
   /// An unselected card is not moved, but the final-move check and the 0.75 s wait still run
   /// before the pause task is released.
   /// </summary>
   public virtual IEnumerator DiscardCard(GameObject Card)
   {
        Game.AddPauseTask("PlayerAI: DiscardCard");    
       CardAI _cardAI = (CardAI)Card.GetComponent(typeof(CardAI));
       if (_cardAI.Selected == true)
       {
           // Target position and rotation come from the Discarded pile and match the tween time of
           // 0.75 s used below.
           LeanTween.move(Card,Game.Discarded.GetNewPosition(),.75f,new object[]{"useEstimatedTime",false,"ease",LeanTweenType.easeOutCirc});
           LeanTween.rotateY(Card,Game.Discarded.GetNewRotation(),.75f,new object[]{"useEstimatedTime",false,"ease",LeanTweenType.easeOutCirc});
           _cardAI.Selected = false;
           _cardAI.CardStatus = "Discarded";
           // Re-parenting takes the card out of the hand, so NrOfCards drops at once.
           Card.transform.parent = Game.Discarded.transform;
           NrSelectedCards--;
           Game.BridgesController.HighlightBridges();
           Game.Discarded.Highlight();
           Game.IslandsController.UpdateIslandCardsLeftInPlay(_cardAI.CardName);
       }
       // In round 3, with no open cards and an empty deck, this discard counts as the player's
       // last move.
       if (Game.CurrentRound == 3 && ! Game.OpenCards.CardsLeft() && ! Game.Deck.CardsLeft()) MadeFinalMove = true;
       yield return new WaitForSeconds(0.75f);
        Game.RemovePauseTask("PlayerAI: DiscardCard");    
    }

   /// <summary>
   /// When FaceDown is true, selected cards are turned to Z 0 over 0.3 s before discarding, and
   /// CardDiscardedInTurn is set. Otherwise only the 0.3 s delay applies.
   /// </summary>
   public virtual IEnumerator DiscardSelectedCards(bool FaceDown)
   {
       Game.AddPauseTask("PlayerAI: DiscardSelectedCards");    
       if (FaceDown == true)
        {
            CardDiscardedInTurn = true;
      
            foreach (Transform  _child in transform)
            {
                GameObject _card = _child.gameObject;
                CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));
                if (_cardAI.Selected == true) LeanTween.rotateZ(_card,0f,.3f,new object[]{"useEstimatedTime",false,"ease",LeanTweenType.easeOutCirc});
            }
        }
       yield return new WaitForSeconds(0.3f);
       DiscardSelectedCards();
       Game.RemovePauseTask("PlayerAI: DiscardSelectedCards");    
    }
   
   /// <summary>
   /// Loops until every selected card has had a discard started; each DiscardCard decrements
   /// NrSelectedCards synchronously before its first yield, so one pass normally empties the count.
   /// A pass that finds no selected card ends the loop.
   /// </summary>
   public virtual void DiscardSelectedCards()
   {
       while (true)
       {
           bool _started = false;
           foreach (Transform  _child in transform)
           {
             GameObject _card = _child.gameObject;
             CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));
             if (_cardAI.Selected == true) { StartCoroutine(DiscardCard(_card)); _started = true; }
           }
           if (NrSelectedCards <= 0 || !_started) break; 
        }
    }
   
   /// <summary>
   /// First deselects every selected card, which also removes their replay steps. A card that fits
   /// is added to the hand, the hand is laid out, and after 1 s the turn passes.
   /// </summary>
   public virtual IEnumerator DrawCard(GameObject  Card)
   {
        Game.AddPauseTask("PLAYERAI:DRAWCARD");    
       foreach (Transform  _child in transform)
       {
           GameObject _card = _child.gameObject;
           CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));
           if (_cardAI.Selected == true) DeselectCard(_card);
       }
       // With 5 cards already held, Card is not re-parented, the turn does not change, a message
       // is shown, and tip 4 is checked if tips exist.
       if (NrOfCards() < 5)
       {
           ((CardAI)Card.GetComponent(typeof(CardAI))).CardStatus = "PlayerCard";
           Card.transform.parent = transform;
           Game.Deck.ShowCardsInDeck();
           ShowCards();
           yield return new WaitForSeconds(1f);
           Game.ChangeTurn();
       }
       else { StartCoroutine(Game.Message.Converse("> You cannot have more than 5 cards <",2f,"HandFull"));  if (Game.Tips) StartCoroutine(Game.Tips.CheckTip(4));}
        Game.RemovePauseTask("PLAYERAI:DRAWCARD");    
    }

   /// <summary>
   /// Fills the hand up to 3 cards from the deck without laying it out. For example, holding 1 card
   /// draws 2.
   /// </summary>
   public virtual void DrawCards()
   {
        Game.AddPauseTask("PlayerAI: DrawCards");    
        if (NrOfCards() < 3 && Game.Deck != null)
        {
            // The count is taken before the loop because each re-parented card raises childCount.
            int _cards = NrOfCards();
            for (int i=0; i < 3-_cards; i++)
            {
                GameObject _nextCard = Game.Deck.DrawCard();
                // A null draw, such as from an empty deck, is skipped, so the hand can stay below
                // 3.
                if (_nextCard != null)
                {
                    ((CardAI)_nextCard.GetComponent(typeof(CardAI))).CardStatus = "PlayerCard";
                    _nextCard.transform.parent = transform;
                }
            }
        }
        Game.RemovePauseTask("PlayerAI: DrawCards");    
   }
   
   /// <summary>
   /// Masks every card and clears its selection flag directly, without the move back or replay
   /// removal that DeselectCard does, then zeroes the count.
   /// </summary>
   public virtual void DisableCards()
   {
       foreach (Transform _child in transform)
       {
              GameObject _card = _child.gameObject;
              CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));
              _cardAI.Selected = false;
              _cardAI.Mask.SetActive(true);
       }
       NrSelectedCards = 0;
   }

   /// <summary>
   /// Only hides the masks; selection state is left as it is.
   /// </summary>
   public virtual void EnableCards()
   {
       foreach (Transform _child in transform)
       {
              GameObject _card = _child.gameObject;
              CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));
              _cardAI.Mask.SetActive(false);
       }
   }

   public virtual int NrOfCards()
   {
       return transform.childCount;
   }
   
   /// <summary>
   /// Clears the turn flags only; the cards in the hand are not touched.
   /// </summary>
   public virtual void Reset()
   {
         MadeFinalMove = false;
         NrSelectedCards = 0;
         CardPlayedInTurn = false;
         CardDiscardedInTurn = false;
   }
   
   /// <summary>
   /// Counterpart of DeselectCard: records a "C" replay step and slides the card to x 5.2*Side,
   /// with no Spacer factor.
   /// </summary>
   public virtual void SelectCard(GameObject Card)
   {
       CardAI _cardAI = (CardAI)Card.GetComponent(typeof(CardAI));
       if (_cardAI.Selected == false)
       {
           _cardAI.Selected = true;
           Game.AddReplayStep("C",Card);
           NrSelectedCards++;
           LeanTween.moveX(Card, 5.2f*Side,.7f,new object[]{"useEstimatedTime",false,"ease",LeanTweenType.easeOutCubic});
       }
   }
   
   /// <summary>
   /// Values keep their own types (bool, int, string); Deserialize reads each one back through
   /// ToString.
   /// </summary>
   public virtual Hashtable Serialize()
   {
       var _props = new Hashtable();
       try {
               _props["Name"] = name;
               // Formatted in the invariant culture as "(x,y,z)", for Game.String2Vector3 to parse
               // in Deserialize.
               _props["Position"] = string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", transform.position.x, transform.position.y, transform.position.z);
               _props["EulerAngles"] = string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
               // If there is no parent, this throws, and the catch returns the keys set so far.
               _props["Parent"] = transform.parent.name;
               _props["Color"] = Color;
               _props["CardPlayedInTurn"] = CardPlayedInTurn;
               _props["CardDiscardedInTurn"] = CardDiscardedInTurn;
               _props["MadeFinalMove"] = MadeFinalMove;
               _props["NrSelectedCards"] = NrSelectedCards;
               _props["ProfileName"] = ProfileName;
               _props["AIReach"] = AIReach;
               _props["Side"] = Side;
               // Null string fields are written as empty strings, and colons in PlayerID are
               // stored as '#'.
               _props["PlayerID"] = PlayerID != null ? PlayerID.Replace(":","#"): string.Empty;
               _props["AIProfileNumber"] = AIProfileNumber;
               _props["AIProfileActions"] = AIProfileActions != null ? AIProfileActions : string.Empty;
               _props["AIProfileRelevancies"] = AIProfileRelevancies;
               _props["AIProfileName"] = AIProfileName != null ? AIProfileName : string.Empty;
               _props["AIProfileSpriteName"] = AIProfileSpriteName != null ? AIProfileSpriteName : string.Empty;
              } catch(Exception ) {}
       return _props;
   }
   
   /// <summary>
   /// In multiplayer, shows the avatar texture set to DefaultAvatar; otherwise shows the sprite.
   /// Either way, both dialogs receive DefaultAvatar for this player's Color.
   /// </summary>
   public virtual void SetAvatarPictureDummy()
   {
       if (Game.Mode == GameAI.GameMode.MultiPlayer)
       {
           NGUITools.SetActive(AvatarSpriteBlack.gameObject, false);
           NGUITools.SetActive(AvatarTextureBlack.gameObject, true);
           AvatarTextureBlack.mainTexture = DefaultAvatar;
       }
       else
       {
           NGUITools.SetActive(AvatarSpriteBlack.gameObject, true);
           NGUITools.SetActive(AvatarTextureBlack.gameObject, false);
       } 
       ((DialogScoreAI)GameObject.Find("DialogScore").GetComponent(typeof(DialogScoreAI))).SetAvatarPicture(DefaultAvatar,Color);  
       ((DialogEndGameAI)GameObject.Find("DialogEndGame").GetComponent(typeof(DialogEndGameAI))).SetAvatarPicture(DefaultAvatar,Color); 
   }

    /// <summary>
    /// Applies the photo-based avatar first. For black outside multiplayer it then switches to the
    /// sprite and stores its name, so Serialize saves it.
    /// </summary>
    public virtual void SetAvatarPicture(string SpriteName)
    {
        SetAvatarPicture();
        if (Color == "black" && Game.Mode != GameAI.GameMode.MultiPlayer)  
        { 
            NGUITools.SetActive(AvatarSpriteBlack.gameObject, true);
            NGUITools.SetActive(AvatarTextureBlack.gameObject, false);
            AvatarSpriteBlack.spriteName = SpriteName;
            AIProfileSpriteName = SpriteName;
            ((DialogScoreAI)GameObject.Find("DialogScore").GetComponent(typeof(DialogScoreAI))).SetAvatarPicture(SpriteName,Color);  
            ((DialogEndGameAI)GameObject.Find("DialogEndGame").GetComponent(typeof(DialogEndGameAI))).SetAvatarPicture(SpriteName,Color); 
        }
    }

    /// <summary>
    /// The photo is looked up in PhotoTable by ProfileName, falling back to DefaultAvatar. It is
    /// applied only for "black" or "white"; any other Color passes a null texture to the dialogs.
    /// </summary>
    public virtual void SetAvatarPicture()
   {
        if (Game.Mode == GameAI.GameMode.MultiPlayer)
        {
            NGUITools.SetActive(AvatarSpriteBlack.gameObject, false);
            NGUITools.SetActive(AvatarTextureBlack.gameObject, true); 
        }
        else
        {
            NGUITools.SetActive(AvatarSpriteBlack.gameObject, true);
            NGUITools.SetActive(AvatarTextureBlack.gameObject, false);
        }

       Texture2D _texture = null;
       if (Color == "black") {
            _texture = (Texture2D) (Game.GameHub.PhotoTable.ContainsKey(ProfileName) ? Game.GameHub.PhotoTable[ProfileName] : DefaultAvatar); 
            AvatarTextureBlack.mainTexture = _texture; 
       }
       if (Color == "white") 
       {
           _texture = (Texture2D)(Game.GameHub.PhotoTable.ContainsKey(ProfileName) ? Game.GameHub.PhotoTable[ProfileName] : DefaultAvatar);
           AvatarTextureWhite.mainTexture = _texture; 
        }
        ((DialogScoreAI)GameObject.Find("DialogScore").GetComponent(typeof(DialogScoreAI))).SetAvatarPicture(_texture,Color);  
        ((DialogEndGameAI)GameObject.Find("DialogEndGame").GetComponent(typeof(DialogEndGameAI))).SetAvatarPicture(_texture,Color);  
        // Asks Unity to unload assets that are no longer referenced after the texture swap.
        Resources.UnloadUnusedAssets();                   
    }
   
   public virtual void Show()
   {
        Show(false);
   }

   /// <summary>
   /// With ResumingMatch true, the cards are placed instantly.
   /// </summary>
   public virtual void Show(bool ResumingMatch)
   {
       ShowName();
       StartCoroutine(ShowCards(ResumingMatch));
   }

   public virtual void ShowName()
   {
        // The label name is built from Color; for example, "black" gives "PlayerblackName".
        UILabel _label = (UILabel)GameObject.Find("Player"+Color+"Name").GetComponent(typeof(UILabel));
        _label.text = ProfileName;
   }

   public virtual void ShowCards()
   {
       StartCoroutine(ShowCards(false));
   }
   
   /// <summary>
   /// Children are sorted by CardName, descending, and placed in slot order, each slot's move
   /// delayed by 0.1 s more than the last; the third card starts after 0.2 s.
   /// </summary>
   public  virtual IEnumerator ShowCards(bool ResumingMatch)
    {
        Game.AddPauseTask("PLAYERAI:SHOWCARDS");        
        // Per-slot Y angles, multiplied by Side, fan the hand out around 180.
        var _slotAnglesY = new int[]{186,183,180,-183,-186}; 
        int _cardPos = 0;
        Transform[] _sortedChildren = transform.Cast<Transform>().OrderByDescending(t => t.GetComponent<CardAI>().CardName).ToArray();
        float _angleZ = 180;
        // Z 0 is the same angle DiscardSelectedCards uses when FaceDown is true. It applies to the
        // black player in single player and to every non-local player in multiplayer.
        if (Game.Mode == GameAI.GameMode.SinglePlayer && Color == "black") _angleZ = 0;
        if (Game.Mode == GameAI.GameMode.MultiPlayer && PlayerID != Game.GameHub.LocalPlayerId) _angleZ = 0;
        foreach (Transform  _child in _sortedChildren)
        {
            GameObject _card = _child.gameObject;
            CardAI _cardAI = (CardAI)_card.GetComponent(typeof(CardAI));
            int _duration = 1;
            if (ResumingMatch) _duration = 0;
            LeanTween.move(_card,new Vector3 (SlotPositions[_cardPos].x*Side*Spacer, SlotPositions[_cardPos].y, SlotPositions[_cardPos].z),_duration,
                new object[]{"useEstimatedTime",false,"ease",LeanTweenType.easeOutCubic,"delay",_cardPos * 0.1f});
            LeanTween.rotateZ(_card,_angleZ,_duration,new object[]{"useEstimatedTime",false,"ease",LeanTweenType.easeInOutCubic});
            LeanTween.rotateY(_card,_slotAnglesY[_cardPos]*Side,_duration,new object[]{"useEstimatedTime",false,"ease",LeanTweenType.easeInOutCubic});
            // Selection is cleared directly, like in DisableCards, with no replay step removed.
            _cardAI.Selected = false;
            _cardPos += 1;
        }
        NrSelectedCards = 0;
        // A fixed 1 s wait covers the tweens plus the largest slot delay of 0.4 s.
        yield return new WaitForSeconds(1);
        Game.RemovePauseTask("PLAYERAI:SHOWCARDS"); 
    }
}
