/*
 * Captures attribute and block reference settings from an AutoCAD drawing so they can be reapplied
 * elsewhere. AttribRefParameters holds a snapshot of one attribute reference. It can write that
 * snapshot onto another attribute or turn it into a new DBText. BlockRefParameters reads, through
 * the caller's transaction, one snapshot per attribute tag of a block reference, and can copy
 * text, height and invisibility onto matching attributes of another block. IdBlockRefGeometry
 * derives a placement point, rotation and scale from a DBText.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace SkaiTopas
{
	public struct AttribRefParameters
	{
		public AttribRefParameters(AttributeReference AttribRef)
		{
			Position = AttribRef.Position;
			AlignmentPoint = AttribRef.AlignmentPoint;
			Rotation = AttribRef.Rotation;
			Height = AttribRef.Height;
			Justify = AttribRef.Justify;
			Invisible = AttribRef.Invisible;
			TextString = AttribRef.TextString;
			WidthFactor = AttribRef.WidthFactor;
			Visible = AttribRef.Visible;
		}

		public Point3d Position { get; }
		public Point3d AlignmentPoint { get; }
		public double Rotation { get; }
		public double Height { get; }
		public AttachmentPoint Justify { get; }
		public bool Invisible { get; }
		public string TextString { get; }
		public double WidthFactor { get; }
		public bool Visible { get; }
		public void SetAttributeReferenceParameters(AttributeReference ar)
		{
			// Geometry is written only when the attribute is not locked in its block, while
			// invisibility, text and visibility are written in every case. The alignment point is
			// set only for justifications other than BaseLeft, where it anchors the text instead
			// of Position.
			if (!ar.LockPositionInBlock)
			{
				ar.WidthFactor = WidthFactor;
				ar.Height = Height;
				ar.Rotation = Rotation;
				ar.Position = Position;
				ar.Justify = Justify;
				if (ar.Justify != AttachmentPoint.BaseLeft)
				{
					ar.AlignmentPoint = AlignmentPoint;
				}
			}
			ar.Invisible = Invisible;
			ar.TextString = TextString;
			ar.Visible = Visible;
		}

		public DBText NewDBText()
		{
			// Justify is set first so the branch below anchors BaseLeft text by Position and every
			// other justification by AlignmentPoint.
			DBText AnnText = new DBText
			{
				Justify = Justify
			};
			if (AnnText.Justify == AttachmentPoint.BaseLeft)
			{
				AnnText.Position = Position;
			}
			else
			{
				AnnText.AlignmentPoint = AlignmentPoint;
			}
			AnnText.TextString = TextString;
			AnnText.Height = Height;
			AnnText.WidthFactor = WidthFactor;
			AnnText.Rotation = Rotation;
			return AnnText;
		}
	}

	public struct BlockRefParameters
	{
		public BlockRefParameters(BlockReference BlockRef, Transaction acTrans)
		{
			BlockTransform = BlockRef.BlockTransform;

			AttribRefParams = new Dictionary<string, AttribRefParameters>();
			foreach (ObjectId AttribId in BlockRef.AttributeCollection)
			{
				AttributeReference AttRef = (AttributeReference)acTrans.GetObject(AttribId, OpenMode.ForRead);
				AttribRefParameters AttRefPa = new AttribRefParameters(AttRef);

				string AttRefTag = AttRef.Tag;
				// If two attributes share a tag, the later one in the collection replaces the
				// earlier snapshot.
				if (!AttribRefParams.ContainsKey(AttRefTag))
				{
					AttribRefParams.Add(AttRefTag, AttRefPa);
				}
				else
				{
					AttribRefParams[AttRefTag] = AttRefPa;
				}
			}

			BlockRefDynPropColl = BlockRef.DynamicBlockReferencePropertyCollection;
			IsDynamicBlock = BlockRef.IsDynamicBlock;
		}

		public Matrix3d BlockTransform { get; }
		public Dictionary<string, AttribRefParameters> AttribRefParams { get; }

		public bool IsDynamicBlock { get; }
		public DynamicBlockReferencePropertyCollection BlockRefDynPropColl { get; }

		public void CopyAttribRefsValueHeightVisibility(BlockReference PasteBlkRef, Transaction acTrans)
		{
			Dictionary<string, ObjectIdCollection> TargetBlkAttRefs = PasteBlkRef.GetAllAttribRefs(acTrans);
			foreach (string AttName in TargetBlkAttRefs.Keys)
			{
				// Only tags present in both blocks are touched. Every attribute reference under a
				// matching tag gets the same text, height and invisibility, and its position and
				// rotation are left unchanged.
				if (AttribRefParams.ContainsKey(AttName))
				{
					AttribRefParameters attParams = AttribRefParams[AttName];
					ObjectIdCollection OIDc = TargetBlkAttRefs[AttName];
					foreach (ObjectId Id in OIDc)
					{
						AttributeReference aref4WRITE = (AttributeReference)acTrans.GetObject(Id, OpenMode.ForWrite);

						aref4WRITE.TextString = attParams.TextString;
						aref4WRITE.Height = attParams.Height;
						aref4WRITE.Invisible = attParams.Invisible;
					}
				}
			}
		}
	}

	public struct IdBlockRefGeometry
	{
		public IdBlockRefGeometry(DBText AnnText)
		{
			Position = AnnText.Position;
			// For justifications other than BaseLeft the alignment point is the text's anchor, so
			// it replaces Position.
			if (AnnText.Justify != AttachmentPoint.BaseLeft)
			{
				Position = AnnText.AlignmentPoint;
			}
			Rotation = AnnText.Rotation;
			// Scale is half the text height, so text 2.5 units tall gives a scale of 1.25.
			ScaleFactor = AnnText.Height * 0.5;
		}

		public Point3d Position { get; set; }
		public double Rotation { get; set; }
		public double ScaleFactor { get; set; }
	}
}
