; Atlas tile merged into town.mp: a road leaving the town eastward and a shop beside it.
[IMG ID]
ID=10002
Name=Suburb
Levels=2
Level0=24
Level1=21
[END-IMG ID]

[POLYLINE]
Type=0x05
Label=Suburb Road
RouteParam=4,2,0,0,0,0,0,0,0,0,0,0
Data0=(55.7550,37.6160),(55.7560,37.6240),(55.7560,37.6300)
Nod1=0,6,0
Nod2=2,100,0
[END]

[POI]
Type=0x2e00
Label=Farm Shop
Data0=(55.7565,37.6290)
[END]
