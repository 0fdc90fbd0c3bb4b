/*
 * Parses a binary map header held in a byte array into the fields of HandleMap. It picks one of
 * four layouts by the 32-bit value at offset 0, and returns false when the data is too short,
 * inconsistent, of an unknown layout, or when skip is set. Each layout reads per-level count and
 * size arrays and a fixed block of bounds, counts and flags, then checks them against each other
 * and against the data length before calling ApplyFlag(true). It then reads text tables and index
 * arrays level by level from 0 to MaxZoomLevel, advancing one shared offset. Three layouts finish
 * with InitializeRouting, LoadCaches and SaveCaches, the fourth builds RoutingGraph from a
 * trailing int block, and every branch returns the result of CompleteLoading(false).
 */
using System;
using System.IO.Compression;
using System.Data.SQLite;
namespace Maler
{
	public partial class HandleMap:HandleMapAbstract
	{	
		/// <summary>
		/// Every layout branch requires skip to be false, so a call with skip set only resets the
		/// per-level arrays and DefaultZoomIndex, then returns false.
		/// </summary>
		internal override bool VerifyChecksum (byte[] data, bool skip)
		{
			// The reset runs before any length or format check, so even rejected data leaves the
			// first ten entries of these arrays at zero and DefaultZoomIndex at -1. Only the 24233
			// layout sets DefaultZoomIndex again.
			for(int i=0;(i<10);i++)
			{
				LayerCounts[i]=0;
				LayerOffsets[i]=0;
				LayerSizes[i]=0;
				TypeIds[i]=0;
				SubtypeIds[i]=0;
				LevelIds[i]=0;
				GroupCounts[i]=0;
			}
			DefaultZoomIndex=(-1);
			int length=data.Length;
			// Holds per-level counts that exist only in some layouts. The level loop reads them
			// into the slots after the base entries and then adds them to LayerCounts and TypeIds.
			int[] extraCounts=new int[10];
			int[] extraTypes=new int[10];
			// Any input of 500 bytes or fewer is rejected before the format value is even read.
			if(length<=500)
			{
				return false;
			}
			int offset;
			int format=System.BitConverter.ToInt32(data,0);
			// The minimum size depends on the layout: 640 bytes for 62891, 720 for 62892, and 840
			// for every other value. An unknown format of 800 bytes fails here, and so does a
			// 24233 file of 800 bytes.
			if(length<((format==62891)?640:((format==62892)?720:840)))
			{
				return false;
			}
			if((format==62891)
				&&(!skip))
			{
				AccessGranted=false;
				// The count arrays start right after the first 12 bytes. Each WriteIntArray call
				// takes the shared offset by ref, so these calls must stay in this order.
				offset=12;
				WriteIntArray(LayerCounts,data,ref offset);
				WriteIntArray(extraCounts,data,ref offset);
				WriteIntArray(LayerOffsets,data,ref offset);
				WriteIntArray(LayerSizes,data,ref offset);
				WriteIntArray(TypeIds,data,ref offset);
				WriteIntArray(extraTypes,data,ref offset);
				WriteIntArray(SubtypeIds,data,ref offset);
				WriteIntArray(LevelIds,data,ref offset);
				WriteIntArray(GroupCounts,data,ref offset);
				// The scalar block is located by an absolute position, not by wherever the array
				// reads left offset.
				offset=572;
				MinZoomLevel=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				MaxZoomLevel=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				// The level loop indexes the per-level arrays with every value from 0 to
				// MaxZoomLevel. With ten entries, a MaxZoomLevel of 10 is rejected, while 9 is
				// accepted. A negative value passes this check, and the loop below then reads no
				// levels.
				if(MaxZoomLevel>=LayerCounts.Length)
				{
					return false;
				}
				// Coordinates are stored as fixed-point integers with seven decimal places. For
				// example, 123456789 becomes 12.3456789.
				EastBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				NorthBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				WestBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				SouthBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				CenterLongitude=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				CenterLatitude=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				// indexCount and the two sizes read next are used only by the consistency checks
				// below and are not kept.
				int indexCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int textSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int extraSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				DrawFlags=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				DefaultProjection=((VectorMapProjection)(System.BitConverter.ToInt32(data,offset)));
				offset+=4;
				ObjectCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				// Skips 12 bytes of the header that this layout does not use. StreetCount,
				// NodeCount and EdgeCount are zeroed because this layout does not store them.
				offset+=12;
				StreetCount=0;
				NodeCount=0;
				EdgeCount=0;
				IsValidCoordinate(2d);
				// The header's total must equal the sum of the four level-0 index counts. For
				// example, counts of 3, 1, 2 and 4 need indexCount 10.
				if(indexCount!=LayerCounts[0]+extraCounts[0]+LayerOffsets[0]+LayerSizes[0])
				{
					return false;
				}
				// The data must be longer than the two stated text sizes, plus 4 bytes per level-0
				// index entry, plus one byte per level-0 table entry. For example, textSize 100,
				// extraSize 50, index counts summing to 10 and table counts summing to 20 need
				// length above 100+50+40+20 = 210.
				if(length<=textSize+extraSize+LayerCounts[0]*4+extraCounts[0]*4+LayerOffsets[0]*4+LayerSizes[0]*4+TypeIds[0]+extraTypes[0]+SubtypeIds[0]+LevelIds[0])
				{
					return false;
				}
				// ApplyFlag is called with the extra counts folded into LayerCounts and TypeIds.
				// The next loop then removes them, because the level loop reads the base and extra
				// parts separately.
				for(int i=0;(i<10);i++)
				{
					LayerCounts[i]+=extraCounts[i];
					TypeIds[i]+=extraTypes[i];
				}
				if(!ApplyFlag(true))
				{
					return false;
				}
				for(int i=0;(i<10);i++)
				{
					LayerCounts[i]-=extraCounts[i];
					TypeIds[i]-=extraTypes[i];
				}
				ReadStringTable(data,out MapNameText,ref offset,length);
				ReadStringTable(data,out MapCopyrightText,ref offset,length);
				ReadIntArray(data,SectionOffsets,0,10,ref offset,length);
				// Stops early when AccessGranted becomes true. The flag was cleared at the start
				// of the branch, so only something called during loading can set it.
				for(int level=0;(level<=MaxZoomLevel);level++)
				{
					if(AccessGranted)
					{
						break;
					}
					ReadIntArray(data,GroupIndexes[level],0,GroupCounts[level],ref offset,length);
					ReadStringTable(data,LabelTexts[level],0,TypeIds[level],ref offset,length);
					for(int j=0;(j<TypeIds[level]);j++)
					{
						// This layout stores no text beside each label, so these slots are filled
						// with empty strings rather than left unset.
						ExtraTexts[level][j]="";
					}
					ReadIntArray(data,FirstIndexes[level],0,LayerCounts[level],ref offset,length);
					// The extra labels go into the slots starting at the level's base TypeIds
					// count, just after the base labels. That is why the two counts are only
					// combined after these reads.
					ReadStringTable(data,LabelTexts[level],TypeIds[level],extraTypes[level],ref offset,length);
					ReadStringTable(data,ExtraTexts[level],TypeIds[level],extraTypes[level],ref offset,length);
					ReadIntArray(data,FirstIndexes[level],LayerCounts[level],extraCounts[level],ref offset,length);
					// From here on, the counts for this level include the extra entries. Levels
					// above MaxZoomLevel keep only their base counts.
					LayerCounts[level]+=extraCounts[level];
					TypeIds[level]+=extraTypes[level];
					ReadStringTable(data,NameTexts[level],0,SubtypeIds[level],ref offset,length);
					for(int j=0;(j<SubtypeIds[level]);j++)
					{
						ClassTexts[level][j]="";
					}
					ReadIntArray(data,SecondIndexes[level],0,LayerOffsets[level],ref offset,length);
					ReadStringTable(data,StyleTexts[level],0,LevelIds[level],ref offset,length);
					for(int j=0;(j<LevelIds[level]);j++)
					{
						GroupTexts[level][j]="";
					}
					ReadIntArray(data,ThirdIndexes[level],0,LayerSizes[level],ref offset,length);
				}
				// These calls run only after all levels have been read. CompleteLoading's result
				// becomes the method's result.
				AccessRequired=false;
				InitializeRouting();
				LoadCaches();
				SaveCaches();
				return CompleteLoading(false);
			}
			if((format==62892)
				&&(!skip))
			{
				AccessGranted=false;
				// This layout also stores the byte size of each level's name tables. These sizes
				// are passed to ReadNameTable so it knows how many bytes each table spans.
				int[] labelSizes=new int[10];
				int[] extraLabelSizes=new int[10];
				int[] extraTextSizes=new int[10];
				int[] nameSizes=new int[10];
				int[] styleSizes=new int[10];
				AccessGranted=false;
				offset=12;
				WriteIntArray(LayerCounts,data,ref offset);
				WriteIntArray(extraCounts,data,ref offset);
				WriteIntArray(LayerOffsets,data,ref offset);
				WriteIntArray(LayerSizes,data,ref offset);
				WriteIntArray(TypeIds,data,ref offset);
				WriteIntArray(extraTypes,data,ref offset);
				WriteIntArray(SubtypeIds,data,ref offset);
				WriteIntArray(LevelIds,data,ref offset);
				WriteIntArray(GroupCounts,data,ref offset);
				WriteIntArray(labelSizes,data,ref offset);
				WriteIntArray(extraLabelSizes,data,ref offset);
				WriteIntArray(extraTextSizes,data,ref offset);
				WriteIntArray(nameSizes,data,ref offset);
				WriteIntArray(styleSizes,data,ref offset);
				// Positions the offset at the scalar block, as in the 62891 layout.
				offset=572;
				MinZoomLevel=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				MaxZoomLevel=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				if(MaxZoomLevel>=LayerCounts.Length)
				{
					return false;
				}
				EastBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				NorthBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				WestBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				SouthBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				CenterLongitude=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				CenterLatitude=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				int indexCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int textSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int extraSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				DrawFlags=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				DefaultProjection=((VectorMapProjection)(System.BitConverter.ToInt32(data,offset)));
				offset+=4;
				ObjectCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				// Unlike 62891, this layout stores StreetCount and the byte size of the
				// object-name table that is read before the level loop.
				StreetCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int objectNameSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				NodeCount=0;
				EdgeCount=0;
				// Skips 84 header bytes that this layout does not read.
				offset+=84;
				IsValidCoordinate(2d);
				// The key and table arrays are created here and passed to every ReadNameTable call
				// in this branch.
				uint[] cipherKey=new uint[]{0u,0u};
				uint[] cipherTable=new uint[]{0u,0u,0u,0u,0u,0u,0u,0u};
				if(indexCount!=LayerCounts[0]+extraCounts[0]+LayerOffsets[0]+LayerSizes[0])
				{
					return false;
				}
				if(length<=textSize+extraSize+LayerCounts[0]*4+extraCounts[0]*4+LayerOffsets[0]*4+LayerSizes[0]*4+TypeIds[0]+extraTypes[0]+SubtypeIds[0]+LevelIds[0])
				{
					return false;
				}
				for(int i=0;(i<10);i++)
				{
					LayerCounts[i]+=extraCounts[i];
					TypeIds[i]+=extraTypes[i];
				}
				if(!ApplyFlag(true))
				{
					return false;
				}
				for(int i=0;(i<10);i++)
				{
					LayerCounts[i]-=extraCounts[i];
					TypeIds[i]-=extraTypes[i];
				}
				// The shared cipher is reset before the first ReadNameTable call of this load.
				App.Loader.TeaCipher.Reset();
				ReadStringTable(data,out MapNameText,ref offset,length);
				ReadStringTable(data,out MapCopyrightText,ref offset,length);
				// ObjectNames is read before SectionOffsets. Because every read advances the same
				// offset, its position in the sequence must match the data.
				ReadNameTable(data,ObjectNames,StreetCount,objectNameSize,ref offset,length,cipherKey,cipherTable);
				ReadIntArray(data,SectionOffsets,0,10,ref offset,length);
				for(int level=0;(level<=MaxZoomLevel);level++)
				{
					if(AccessGranted)
					{
						break;
					}
					ReadIntArray(data,GroupIndexes[level],0,GroupCounts[level],ref offset,length);
					ReadNameTable(data,LabelTexts[level],0,TypeIds[level],labelSizes[level],ref offset,length,cipherKey,cipherTable);
					for(int j=0;(j<TypeIds[level]);j++)
					{
						// Only the base text slots are emptied. The extra slots from TypeIds
						// onward are filled by the ReadNameTable call two lines below.
						ExtraTexts[level][j]="";
					}
					ReadIntArray(data,FirstIndexes[level],0,LayerCounts[level],ref offset,length);
					ReadNameTable(data,LabelTexts[level],TypeIds[level],extraTypes[level],extraLabelSizes[level],ref offset,length,cipherKey,cipherTable);
					ReadNameTable(data,ExtraTexts[level],TypeIds[level],extraTypes[level],extraTextSizes[level],ref offset,length,cipherKey,cipherTable);
					ReadIntArray(data,FirstIndexes[level],LayerCounts[level],extraCounts[level],ref offset,length);
					LayerCounts[level]+=extraCounts[level];
					TypeIds[level]+=extraTypes[level];
					ReadNameTable(data,NameTexts[level],0,SubtypeIds[level],nameSizes[level],ref offset,length,cipherKey,cipherTable);
					for(int j=0;(j<SubtypeIds[level]);j++)
					{
						ClassTexts[level][j]="";
					}
					ReadIntArray(data,SecondIndexes[level],0,LayerOffsets[level],ref offset,length);
					ReadNameTable(data,StyleTexts[level],0,LevelIds[level],styleSizes[level],ref offset,length,cipherKey,cipherTable);
					for(int j=0;(j<LevelIds[level]);j++)
					{
						GroupTexts[level][j]="";
					}
					ReadIntArray(data,ThirdIndexes[level],0,LayerSizes[level],ref offset,length);
				}
				AccessRequired=false;
				InitializeRouting();
				LoadCaches();
				SaveCaches();
				return CompleteLoading(false);
			}
			if((format==62925)
				&&(!skip))
			{
				AccessGranted=false;
				int[] labelSizes=new int[10];
				int[] extraLabelSizes=new int[10];
				int[] extraExtraSizes=new int[10];
				int[] extraTextSizes=new int[10];
				int[] nameSizes=new int[10];
				int[] styleSizes=new int[10];
				int[] classSizes=new int[10];
				int[] groupSizes=new int[10];
				offset=12;
				WriteIntArray(LayerCounts,data,ref offset);
				WriteIntArray(extraCounts,data,ref offset);
				WriteIntArray(LayerOffsets,data,ref offset);
				WriteIntArray(LayerSizes,data,ref offset);
				WriteIntArray(TypeIds,data,ref offset);
				WriteIntArray(extraTypes,data,ref offset);
				WriteIntArray(SubtypeIds,data,ref offset);
				WriteIntArray(LevelIds,data,ref offset);
				WriteIntArray(GroupCounts,data,ref offset);
				WriteIntArray(labelSizes,data,ref offset);
				WriteIntArray(extraLabelSizes,data,ref offset);
				WriteIntArray(extraExtraSizes,data,ref offset);
				WriteIntArray(nameSizes,data,ref offset);
				WriteIntArray(styleSizes,data,ref offset);
				WriteIntArray(groupSizes,data,ref offset);
				WriteIntArray(classSizes,data,ref offset);
				WriteIntArray(extraTextSizes,data,ref offset);
				// With three more size arrays than the 62892 layout, the scalar block starts at
				// 692 instead of 572.
				offset=692;
				MinZoomLevel=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				MaxZoomLevel=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				if(MaxZoomLevel>=LayerCounts.Length)
				{
					return false;
				}
				EastBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				NorthBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				WestBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				SouthBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				CenterLongitude=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				CenterLatitude=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				int indexCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int textSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int extraSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				DrawFlags=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				DefaultProjection=((VectorMapProjection)(System.BitConverter.ToInt32(data,offset)));
				offset+=4;
				ObjectCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				StreetCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int objectNameSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				NodeCount=0;
				EdgeCount=0;
				offset+=84;
				IsValidCoordinate(2d);
				uint[] cipherKey=new uint[]{0u,0u};
				uint[] cipherTable=new uint[]{0u,0u,0u,0u,0u,0u,0u,0u};
				if(indexCount!=LayerCounts[0]+extraCounts[0]+LayerOffsets[0]+LayerSizes[0])
				{
					return false;
				}
				if(length<=textSize+extraSize+LayerCounts[0]*4+extraCounts[0]*4+LayerOffsets[0]*4+LayerSizes[0]*4+TypeIds[0]+extraTypes[0]+SubtypeIds[0]+LevelIds[0])
				{
					return false;
				}
				for(int i=0;(i<10);i++)
				{
					LayerCounts[i]+=extraCounts[i];
					TypeIds[i]+=extraTypes[i];
				}
				if(!ApplyFlag(true))
				{
					return false;
				}
				for(int i=0;(i<10);i++)
				{
					LayerCounts[i]-=extraCounts[i];
					TypeIds[i]-=extraTypes[i];
				}
				App.Loader.TeaCipher.Reset();
				ReadStringTable(data,out MapNameText,ref offset,length);
				ReadStringTable(data,out MapCopyrightText,ref offset,length);
				ReadNameTable(data,ObjectNames,StreetCount,objectNameSize,ref offset,length,cipherKey,cipherTable);
				ReadIntArray(data,SectionOffsets,0,10,ref offset,length);
				for(int level=0;(level<=MaxZoomLevel);level++)
				{
					if(AccessGranted)
					{
						break;
					}
					ReadIntArray(data,GroupIndexes[level],0,GroupCounts[level],ref offset,length);
					ReadNameTable(data,LabelTexts[level],0,TypeIds[level],labelSizes[level],ref offset,length,cipherKey,cipherTable);
					// Unlike the earlier layouts, this one stores the base ExtraTexts, ClassTexts
					// and GroupTexts tables. So no slots are filled with empty strings.
					ReadNameTable(data,ExtraTexts[level],0,TypeIds[level],extraTextSizes[level],ref offset,length,cipherKey,cipherTable);
					ReadIntArray(data,FirstIndexes[level],0,LayerCounts[level],ref offset,length);
					ReadNameTable(data,LabelTexts[level],TypeIds[level],extraTypes[level],extraLabelSizes[level],ref offset,length,cipherKey,cipherTable);
					ReadNameTable(data,ExtraTexts[level],TypeIds[level],extraTypes[level],extraExtraSizes[level],ref offset,length,cipherKey,cipherTable);
					ReadIntArray(data,FirstIndexes[level],LayerCounts[level],extraCounts[level],ref offset,length);
					LayerCounts[level]+=extraCounts[level];
					TypeIds[level]+=extraTypes[level];
					ReadNameTable(data,NameTexts[level],0,SubtypeIds[level],nameSizes[level],ref offset,length,cipherKey,cipherTable);
					ReadNameTable(data,ClassTexts[level],0,SubtypeIds[level],classSizes[level],ref offset,length,cipherKey,cipherTable);
					ReadIntArray(data,SecondIndexes[level],0,LayerOffsets[level],ref offset,length);
					ReadNameTable(data,StyleTexts[level],0,LevelIds[level],styleSizes[level],ref offset,length,cipherKey,cipherTable);
					ReadNameTable(data,GroupTexts[level],0,LevelIds[level],groupSizes[level],ref offset,length,cipherKey,cipherTable);
					ReadIntArray(data,ThirdIndexes[level],0,LayerSizes[level],ref offset,length);
				}
				AccessRequired=false;
				InitializeRouting();
				LoadCaches();
				SaveCaches();
				return CompleteLoading(false);
			}
			if((format==24233)
				&&(!skip))
			{
				AccessGranted=false;
				int[] labelSizes=new int[10];
				int[] extraTextSizes=new int[10];
				int[] classSizes=new int[10];
				int[] groupSizes=new int[10];
				int[] nameSizes=new int[10];
				int[] styleSizes=new int[10];
				// This layout has no extra-count arrays. Its scalar block follows the size arrays
				// directly, without an absolute repositioning of offset.
				offset=12;
				WriteIntArray(LayerCounts,data,ref offset);
				WriteIntArray(LayerOffsets,data,ref offset);
				WriteIntArray(LayerSizes,data,ref offset);
				WriteIntArray(TypeIds,data,ref offset);
				WriteIntArray(SubtypeIds,data,ref offset);
				WriteIntArray(LevelIds,data,ref offset);
				WriteIntArray(GroupCounts,data,ref offset);
				WriteIntArray(labelSizes,data,ref offset);
				WriteIntArray(extraTextSizes,data,ref offset);
				WriteIntArray(nameSizes,data,ref offset);
				WriteIntArray(classSizes,data,ref offset);
				WriteIntArray(styleSizes,data,ref offset);
				WriteIntArray(groupSizes,data,ref offset);
				MinZoomLevel=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				MaxZoomLevel=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				if(MaxZoomLevel>=LayerCounts.Length)
				{
					return false;
				}
				EastBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				NorthBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				WestBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				SouthBound=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				CenterLongitude=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				CenterLatitude=((double)System.BitConverter.ToInt32(data,offset))/10000000.0;
				offset+=4;
				int indexCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int textSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int extraSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				DrawFlags=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				DefaultProjection=((VectorMapProjection)(System.BitConverter.ToInt32(data,offset)));
				offset+=4;
				ObjectCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				StreetCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int objectNameSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				// flagCount sets how many ints go into ObjectFlags. objectInfoSize, streetNameSize
				// and graphSize size the tables and the routing block read after the header.
				int flagCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				DefaultZoomIndex=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				EdgeCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int objectInfoSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				NodeCount=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int streetNameSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				int graphSize=System.BitConverter.ToInt32(data,offset);
				offset+=4;
				// Advances in 4-byte steps until offset is at least 840. The 840-byte minimum
				// checked above ensures this point lies within the data.
				while(offset<840)
				{
					offset+=4;
				}
				IsValidCoordinate(2d);
				uint[] cipherKey=new uint[]{0u,0u};
				uint[] cipherTable=new uint[]{0u,0u,0u,0u,0u,0u,0u,0u};
				// The index and size checks have the same shape as in the other layouts, but
				// without any extra counts.
				if(indexCount!=LayerCounts[0]+LayerOffsets[0]+LayerSizes[0])
				{
					return false;
				}
				if(length<=textSize+extraSize+LayerCounts[0]*4+LayerOffsets[0]*4+LayerSizes[0]*4+TypeIds[0]+SubtypeIds[0]+LevelIds[0])
				{
					return false;
				}
				// No counts are adjusted around ApplyFlag here, because this layout keeps no
				// separate extra entries.
				if(!ApplyFlag(true))
				{
					return false;
				}
				App.Loader.TeaCipher.Reset();
				ReadStringValue(data,out MapNameText,ref offset,length);
				ReadStringValue(data,out MapCopyrightText,ref offset,length);
				ReadNameTableWithChecksum(data,ObjectInfos,EdgeCount,objectInfoSize,ref offset,length,cipherKey,cipherTable);
				ReadNameTableWithChecksum(data,StreetNames,NodeCount,streetNameSize,ref offset,length,cipherKey,cipherTable);
				ReadIntArray(data,StreetOffsets,NodeCount,ref offset,length);
				ReadNameTableWithChecksum(data,ObjectNames,StreetCount,objectNameSize,ref offset,length,cipherKey,cipherTable);
				ReadIntArray(data,ObjectOffsets,StreetCount,ref offset,length);
				ReadIntArray(data,SectionOffsets,0,10,ref offset,length);
				ReadIntArray(data,ObjectFlags,flagCount,ref offset,length);
				for(int level=0;(level<=MaxZoomLevel);level++)
				{
					if(AccessGranted)
					{
						break;
					}
					ReadIntArray(data,GroupIndexes[level],0,GroupCounts[level],ref offset,length);
					// A table that fails to read stops the level loop. Later levels stay unread,
					// but loading still goes on to the routing block and CompleteLoading.
					if(!ReadNameTableWithChecksum(data,LabelTexts[level],TypeIds[level],labelSizes[level],ref offset,length,cipherKey,cipherTable))
					{
						break;
					}
					if(!ReadNameTableWithChecksum(data,ExtraTexts[level],TypeIds[level],extraTextSizes[level],ref offset,length,cipherKey,cipherTable))
					{
						break;
					}
					ReadIntArray(data,FirstIndexes[level],0,LayerCounts[level],ref offset,length);
					if(!ReadNameTableWithChecksum(data,NameTexts[level],SubtypeIds[level],nameSizes[level],ref offset,length,cipherKey,cipherTable))
					{
						break;
					}
					if(!ReadNameTableWithChecksum(data,ClassTexts[level],SubtypeIds[level],classSizes[level],ref offset,length,cipherKey,cipherTable))
					{
						break;
					}
					ReadIntArray(data,SecondIndexes[level],0,LayerOffsets[level],ref offset,length);
					if(!ReadNameTableWithChecksum(data,StyleTexts[level],LevelIds[level],styleSizes[level],ref offset,length,cipherKey,cipherTable))
					{
						break;
					}
					if(!ReadNameTableWithChecksum(data,GroupTexts[level],LevelIds[level],groupSizes[level],ref offset,length,cipherKey,cipherTable))
					{
						break;
					}
					ReadIntArray(data,ThirdIndexes[level],0,LayerSizes[level],ref offset,length);
				}
				// Reads the routing block only if graphSize ints fit in the bytes left after
				// offset. For example, with length 10000 and offset 9000, at most 250 ints are
				// allowed.
				if((graphSize>0)
					&&(offset<=length)
					&&(graphSize<=(length-offset)/4))
				{
					int[] graphData=new int[graphSize];
					ReadIntArray(data,graphData,0,graphSize,ref offset,length);
					// If FromIntArray returns false or throws, RoutingGraph is left null and
					// loading still completes. This layout does not call InitializeRouting or the
					// cache methods.
					RoutingGraph=new Graf(false);
					try
					{
						if(!RoutingGraph.FromIntArray(graphData))
						{
							RoutingGraph=null;
						}
					}
					catch
					{
						RoutingGraph=null;
					}
					graphData=null;
				}
				AccessRequired=false;
				return CompleteLoading(false);
			}
			// Reached for any format value other than the four handled above, provided the length
			// checks passed.
			return false;
		}
	}
}
