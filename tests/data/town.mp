; Test map: a small town of three streets by three avenues.
; Centre Avenue is one-way northward; the turn from Main Street (west) onto Centre Avenue (north) is banned.
[IMG ID]
ID=10001
Name=Town
Copyright=Test data
Levels=2
Level0=24
Level1=21
[END-IMG ID]

[Countries]
Country1=Land
[END-Countries]

[Regions]
Region1=Central
CountryIdx1=1
[END-Regions]

[Cities]
City1=Town
RegionIdx1=1
[END-Cities]

[Restrict]
Nod=5
TraffPoints=4,5,8
TraffRoads=2,5
[END-Restrict]

[POLYGON]
Type=0x01
Label=Town
CityIdx=1
Data0=(55.7490,37.5960),(55.7610,37.5960),(55.7610,37.6170),(55.7490,37.6170)
EndLevel=1
[END]

[POLYGON]
Type=0x3c
Label=Blue Lake
ExtDbIdx=1
Data0=(55.7510,37.6015),(55.7540,37.6015),(55.7540,37.6065),(55.7510,37.6065)
[END]

[POLYGON]
Type=0x17
Label=Central Park
Data0=(55.7560,37.6095),(55.7590,37.6095),(55.7590,37.6145),(55.7560,37.6145)
[END]

[POLYGON]
Type=0x13
Label=Town Hall
Data0=(55.7515,37.6100),(55.7535,37.6100),(55.7535,37.6140),(55.7515,37.6140)
[END]

[POLYLINE]
Type=0x07
Label=South Lane
CityIdx=1
RouteParam=0,0,0,0,0,0,0,0,0,0,0,0
Data0=(55.7500,37.6000),(55.7500,37.6080),(55.7500,37.6160)
Nod1=0,1,0
Nod2=1,2,0
Nod3=2,3,0
[END]

[POLYLINE]
Type=0x04
Label=Main Street
CityIdx=1
ExtDbIdx=2
RouteParam=5,3,0,0,0,0,0,0,0,0,0,0
Data0=(55.7550,37.6000),(55.7550,37.6040),(55.7550,37.6080),(55.7550,37.6160)
Nod1=0,4,0
Nod2=2,5,0
Nod3=3,6,0
EndLevel=1
[END]

[POLYLINE]
Type=0x06
Label=North Street
CityIdx=1
RouteParam=2,0,0,0,0,0,0,0,0,0,0,0
Data0=(55.7600,37.6000),(55.7600,37.6080),(55.7600,37.6160)
Nod1=0,7,0
Nod2=1,8,0
Nod3=2,9,0
[END]

[POLYLINE]
Type=0x06
Label=West Avenue
CityIdx=1
RouteParam=2,0,0,0,0,0,0,0,0,0,0,0
Data0=(55.7500,37.6000),(55.7550,37.6000),(55.7575,37.5970),(55.7600,37.6000)
Nod1=0,1,0
Nod2=1,4,0
Nod3=3,7,0
[END]

[POLYLINE]
Type=0x06
Label=Centre Avenue
CityIdx=1
RouteParam=2,0,1,0,0,0,0,0,0,0,0,0
Data0=(55.7500,37.6080),(55.7550,37.6080),(55.7600,37.6080)
Nod1=0,2,0
Nod2=1,5,0
Nod3=2,8,0
[END]

[POLYLINE]
Type=0x06
Label=East Avenue
CityIdx=1
RouteParam=2,0,0,0,0,0,0,0,0,0,0,0
Data0=(55.7500,37.6160),(55.7550,37.6160),(55.7600,37.6160)
Nod1=0,3,0
Nod2=1,6,0
Nod3=2,9,0
[END]

[POLYLINE]
Type=0x18
Label=Mill Stream
Data0=(55.7490,37.6120),(55.7525,37.6150),(55.7610,37.6155)
[END]

[POI]
Type=0x0700
Label=Town
CityIdx=1
Data0=(55.7552,37.6082)
EndLevel=1
[END]

[POI]
Type=0x2a00
Label=Cafe Central
HouseNumber=12
StreetDesc=Main Street
ExtDbIdx=3
Data0=(55.7553,37.6120)
[END]

[POI]
Type=0x2f01
Label=Fuel Stop
Data0=(55.7597,37.6020)
[END]
