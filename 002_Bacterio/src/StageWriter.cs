/*
 * Keeps user-made stages in the user stage XML file under its stageData root. WriteStage appends a
 * new stage element built from a StageData. Renew deletes the first stage whose ID attribute
 * matches. Each call loads the file, changes it in memory and saves it back. WriteStage never
 * checks for an existing ID, so writing the same ID twice leaves two entries, and a later Renew
 * removes only the earlier one.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml;

namespace Bacterio
{
	public static class StageWriter
	{
		/// <summary>
		/// ステージをXMLへ保存する。
		/// </summary>
		/// <param name="stageData">アウトプットするデータ</param>
		/// <returns>引数と同じものを書き出す。</returns>
		public static StageData WriteStage(StageData stageData, string ID)
		{
			XmlDocument xmldocument = new XmlDocument();
			xmldocument.Load("Content/UserStageDataXML.xml");
			// If the file has no stageData root, this returns null and the AppendChild below
			// throws before anything is saved.
			XmlNode stageDataNode = xmldocument.SelectSingleNode("/stageData");
			XmlElement stageElement = xmldocument.CreateElement("stage");
			stageDataNode.AppendChild(stageElement);
			
			XmlAttribute stageAttributeID = xmldocument.CreateAttribute("ID");
			stageAttributeID.Value = ID;
			stageElement.Attributes.Append(stageAttributeID);
			
			//ブロックを書き出す
			XmlElement stageBlocksElement = xmldocument.CreateElement("stageBlocks");
			stageElement.AppendChild(stageBlocksElement);
			XmlElement goalBlocksElement = xmldocument.CreateElement("goalBlocks");
			stageElement.AppendChild(goalBlocksElement);
			// Sorts blocks by classify. The five stage kinds go under stageBlocks and the three
			// goal kinds under goalBlocks. Any other kind is not written.
			for (int i = 0; i < stageData.stageBlocks.Count; i++)
			{
				if (stageData.stageBlocks[i].classify == Blocks.stage || stageData.stageBlocks[i].classify == Blocks.feed || stageData.stageBlocks[i].classify == Blocks.stageFallDisable || stageData.stageBlocks[i].classify == Blocks.eatableStage || stageData.stageBlocks[i].classify == Blocks.eatableStageFallDisable)
				{
					XmlElement stageBlockElement = xmldocument.CreateElement("stageBlock");
					XmlElement stageBlockDataElement = xmldocument.CreateElement("pos");
					// Writes "X,Y,Z,kind" with the kind taken from ConvertToInt. For example, a
					// block at (1,2,3) becomes "1,2,3," followed by its kind number.
					stageBlockDataElement.InnerText = stageData.stageBlocks[i].position.X + "," + stageData.stageBlocks[i].position.Y + "," + stageData.stageBlocks[i].position.Z + "," + stageData.ConvertToInt(stageData.stageBlocks[i].classify);
					stageBlockElement.AppendChild(stageBlockDataElement);
					stageBlocksElement.AppendChild(stageBlockElement);
				}
				else if (stageData.stageBlocks[i].classify == Blocks.goal || stageData.stageBlocks[i].classify == Blocks.goalFinal || stageData.stageBlocks[i].classify == Blocks.hiddenGoal)
				{
					XmlElement goalBlockElement = xmldocument.CreateElement("goalBlock");
					XmlElement goalBlockDataElement = xmldocument.CreateElement("pos");
					goalBlockDataElement.InnerText = stageData.stageBlocks[i].position.X + "," + stageData.stageBlocks[i].position.Y + "," + stageData.stageBlocks[i].position.Z + "," + stageData.ConvertToInt(stageData.stageBlocks[i].classify);
					goalBlockElement.AppendChild(goalBlockDataElement);
					goalBlocksElement.AppendChild(goalBlockElement);
				}
				
				
			}
			//スペシャルブロックを書き出す
			XmlElement specialBlocksElement = xmldocument.CreateElement("specialBlocks");
			stageElement.AppendChild(specialBlocksElement);
			// Only specialBlocks entries classified as start are written. Every other special kind
			// is skipped.
			for (int i = 0; i < stageData.specialBlocks.Count; i++)
			{
				if(stageData.specialBlocks[i].classify==Blocks.start)
				{
					XmlElement specialBlockElement = xmldocument.CreateElement("specialBlock");
					XmlElement specialBlockDataElement = xmldocument.CreateElement("pos");
					specialBlockDataElement.InnerText = stageData.specialBlocks[i].position.X + "," + stageData.specialBlocks[i].position.Y + "," + stageData.specialBlocks[i].position.Z + "," + stageData.ConvertToInt(stageData.specialBlocks[i].classify);
					specialBlockElement.AppendChild(specialBlockDataElement);
					specialBlocksElement.AppendChild(specialBlockElement);
					
				}
			}
			//スタートブロックを書き出す
			XmlElement startBlocksElement = xmldocument.CreateElement("startBlocks");
			XmlElement startBlockDataElement = xmldocument.CreateElement("pos");
			// The start position is written as three values, with no kind number after them.
			startBlockDataElement.InnerText = stageData.startPosition.X + "," + stageData.startPosition.Y + "," + stageData.startPosition.Z;
			startBlocksElement.AppendChild(startBlockDataElement);
			stageElement.AppendChild(startBlocksElement);
			
			//ブロック所持数を書き出す
			XmlElement initialBoxesData = xmldocument.CreateElement("initialBlockCount");
			initialBoxesData.InnerText = stageData.gameSetting.initialBoxes.ToString();
			stageElement.AppendChild(initialBoxesData);
			//最大落下距離を書き出す
			XmlElement maxFallHeightData = xmldocument.CreateElement("maxFallHeight");
			maxFallHeightData.InnerText = stageData.gameSetting.maxFallHeight.ToString();
			stageElement.AppendChild(maxFallHeightData);
			//落下開始地点落下距離を書き出す
			XmlElement startFallHeightData = xmldocument.CreateElement("startFallHeight");
			startFallHeightData.InnerText = stageData.gameSetting.startFallHeight.ToString();
			stageElement.AppendChild(startFallHeightData);
			//ステージ名を書き出す
			XmlElement stageNameData = xmldocument.CreateElement("stageName");
			stageNameData.InnerText = stageData.gameSetting.stageName;
			stageElement.AppendChild(stageNameData);
			// Overwrites the whole file with the updated document. The returned StageData is the
			// same object that was passed in.
			xmldocument.Save("Content/UserStageDataXML.xml");
			return stageData;
		}

		public static void Renew(string ID)
		{
			XmlDocument xmldocument = new XmlDocument();
			xmldocument.Load("Content/UserStageDataXML.xml");
			//root
			XmlElement root = xmldocument.DocumentElement;
		   
			XmlNode docNode = null;
			foreach (XmlElement stageNode in root.SelectNodes("/stageData/stage"))
			{
				// A null ID is treated as an empty string, so it matches a stage whose ID
				// attribute is present but empty.
				if (stageNode.HasAttribute("ID") && stageNode.GetAttribute("ID") == (ID ?? ""))
				{
					docNode = stageNode;
					break;
				}
			}
			 if (docNode != null)
			 {
				 // Removes only the first match. This works because every stage selected by
				 // /stageData/stage is a direct child of the root.
				 root.RemoveChild(docNode);
		
						}
			 // Saves even when no stage matched, which leaves the content unchanged.
			 xmldocument.Save("Content/UserStageDataXML.xml");
		}		
	}
}
