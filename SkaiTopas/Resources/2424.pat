;; SkaiTopas užtamsinimo šablonas: vardas lygus ploto kodui
*2424,Kieta danga
45, 0,0, 0,1
