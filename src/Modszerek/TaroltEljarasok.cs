/*
 * Installs SQL Server stored procedures through an Entity Framework context's
 * Database.ExecuteSqlCommand; it creates them but does not run them. EljarasokMentese creates a
 * chain whose names end in y (B_005y to B_007y), plus D_0010 and D_0035, which refill table adat
 * from source tables. EljarasokMentese1 creates a chain of the same names ending in z. When run,
 * the chain depends on order: B_005 turns adat into adat2 and parks rejected documents in
 * adatpark, B_0061 pads each document to ten slots, B_0062 reads and drops those slot tables to
 * build adatx, and B_0063 expands adatx per row. Both methods report errors only as a returned
 * string.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


using DataTable = System.Data.DataTable;

using static System.Net.Mime.MediaTypeNames;
using Task = System.Threading.Tasks.Task;
using Microsoft.Win32.TaskScheduler;
using System.Web.UI;
using Microsoft.Web.WebView2.Core;

namespace Ixnenex.Modszerek
{
    //---------------------------------------------------------------------
    public static class TaroltEljarasok
    {
        /// <summary>
        /// Sends seven CREATE PROCEDURE batches one at a time and returns an empty string when all
        /// of them succeed. Each batch has to be its own command because SQL Server requires CREATE
        /// PROCEDURE to be the first statement of a batch. Only the definitions are stored here;
        /// the bodies described below take effect when a caller executes the procedures. A
        /// procedure name that already exists makes its CREATE fail, so calling this method twice
        /// on one database stops at B_005y.
        /// </summary>
        public static string EljarasokMentese(Context _context)
        {
            // The batches are separate commands with no shared transaction. If a later batch
            // fails, the procedures created before it stay in the database, and the ones after it
            // are never attempted. The caller only learns which step failed from the message text.
            try
            {
                // ------------------ Standard - inditasra
                // tartalma a B_005y B_0061y B_0062y B_0063y B_007y D_0010 D_0035
                const string SQ_005 = @"
CREATE PROCEDURE [dbo].[B_005y]
WITH ENCRYPTION
AS

SET NOCOUNT ON

UPDATE adat SET fk ='000' ,fkn='xxx' WHERE fk is null -- azokat a főkönyviszámokat keresi meg ahol nincs ilyen

-- declare @T Nvarchar(1),@K Nvarchar(1)
-- select @T=Left(LTRIM(cooltext),1) from APS11.dbo.a where sor=3
-- select @K=Right(RTRIM(cooltext),1) from APS11.dbo.a where sor=3

-- Kitörli azokat a tételeket ahol összesítve ugyanazon a főkönyvi számlán ugyanannyi a tartozi és a követel összeg is
--Pl T 491 100
--   K 491 100
delete from adat where az+fk in(select az+fk From adat Group by az, fk having sum(t) - sum(k)=0) 

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat0]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adat0]
SELECT az,fk,Sum(t) t,Sum(k) k INTO dbo.adat0 FROM adat GROUP BY az,fk order by az,fk
------------------------------------------------------------------------------------------------ 
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat2]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
truncate table [dbo].[adat2]

INSERT INTO adat2
(fl,meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,der,a)
SELECT fl=0,meg='',rel='',ev,pd,az,
CASE WHEN aid IS NULL THEN 0 ELSE aid END aid,
CASE WHEN dt  IS NULL THEN '2000.01.01' ELSE dt            END dt,
CASE WHEN kcs IS NULL THEN '' ELSE REPLACE(kcs, '''', ' ') END kcs,
CASE WHEN pk  IS NULL THEN '' ELSE REPLACE(pk , '''', ' ') END pk,
CASE WHEN bs  IS NULL THEN '' ELSE REPLACE(bs , '''', ' ') END bs,
CASE WHEN ikt IS NULL THEN '' ELSE REPLACE(ikt, '''', ' ') END ikt,
CASE WHEN bn  IS NULL THEN '' ELSE REPLACE(bn , '''', ' ') END bn,
CASE WHEN tn  IS NULL THEN '' ELSE REPLACE(tn , '''', ' ') END tn,
fk,CASE WHEN fkn  IS NULL THEN '' ELSE REPLACE(fkn, '''', ' ') END fkn,
CASE WHEN dn IS NULL THEN '' ELSE REPLACE(dn, '''', ' ') END dn,
tk,er,CASE tk WHEN 'T' THEN er ELSE -er END AS eer,ABS(er) aer,der,a
FROM (SELECT ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn, 
tk = CASE tsz WHEN 1 THEN CASE k WHEN 0 THEN 'T' ELSE 'K' END
ELSE CASE WHEN ABS(t)>ABS(k) THEN 'T' ELSE 'K' END END,
er = CASE tsz WHEN 1 THEN CASE k WHEN 0 THEN t ELSE k END 
ELSE CASE WHEN ABS(t)>ABS(k) THEN t-k ELSE k-t END END,der,
(SELECT count(*) FROM adat0 b WHERE a.az=b.az and a.fk>b.fk) a
FROM (SELECT MAX(ev) AS ev, MAX(pd) AS pd, az AS az, MIN(aid) AS aid, MAX(dt) AS dt, MAX(kcs) AS kcs, MAX(pk) AS pk, MAX(bs) AS bs, MAX(ikt) AS ikt, MAX(bn) 
AS bn, MAX(tn) AS tn, SUBSTRING(fk,0,14) AS fk, SUBSTRING(fkn,0,15) AS fkn, MAX(dn) AS dn,SUM(aer) AS der, SUM(t) AS t, SUM(k) AS k, CASE WHEN SUM(t) <>0 and SUM(k) <>0  THEN 2 ELSE 1 END tsz
FROM adat GROUP BY az, fk, fkn) a ) b
-------------------------------------------------------------------------------------------------------
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat0]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adat0]

-- Visszatörli a beírt jeleket, hogy újra ki tudja számolni és meg tudja jelölni
-- Előfordulhat, hogy javították. Ilyenkor újra kell számolni és ha kijavult, nem kapja meg a régi hibakódot.
UPDATE adat2 SET fl='',meg='' Where fl =2

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adatpark]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
truncate table [dbo].[adatpark]

--Kiszedi azokat a bizonylatokat amelyek féllábasak
INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl='2',meg='1. Problem',rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (Select az FROM adat2 GROUP BY az HAVING (COUNT(az) = 1))
DELETE FROM adat2 WHERE az IN(Select az FROM adat2 GROUP BY az HAVING (COUNT(az) = 1))

-- Kiszedi azokat a tételeket, ahol nincs meg a t-k egyensúly

INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl='2',meg='2. Problem',rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (select az from adat2 group by az Having(sum(eer)<>0))
DELETE FROM adat2 WHERE az IN(select az from adat2 group by az Having(sum(eer)<>0))


--Kiszedi a főkönyvi szám nélküli tételeket
INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl='2',meg='3. Problem',rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (select az from adat where fk='000' and fkn='xxx')
DELETE FROM adat2 WHERE az IN(select az from adat where fk='000' and fkn='xxx')

-- azokat a bizonylatokat is kiszedi, ahol az egyik láb nulla
--mert az elemzéslap osztásánál nem tud 0-val osztani és kibukik
INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl='2',meg='4. Problem',rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (SELECT az FROM adat2 WHERE er = 0)
--Update adatpark Set fl=2
DELETE FROM adat2 WHERE(az IN(SELECT az FROM adat2 WHERE er = 0))

-- A 10 fölöttieket kiteszi !! az érték azért 9 mert nullától kezdődik a számozás
INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl,meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (Select az FROM adat2 GROUP BY az HAVING (MAX(a) > 9))
DELETE FROM adat2 WHERE(az IN(SELECT az FROM adat2 GROUP BY az HAVING(MAX(a) > 9)))

                    ";
                // When run, B_005y first sets fk to '000' and fkn to 'xxx' where fk is null. It
                // then deletes every az/fk pair whose t and k totals net to zero and fills adat2
                // with one row per az, fk and fkn. In adat2, fk is cut to 13 and fkn to 14
                // characters (SUBSTRING from 0), nulls become '' or a default, and quotes become
                // spaces. The column a counts the smaller fk values in the same az, so accounts
                // are ranked from 0. An account with t 100 and k 0 becomes T, er 100, eer 100; t
                // 150 and k 50 becomes T, er 100; t 0 and k 127 becomes K, er 127, eer -127. A
                // balanced document therefore sums eer to 0.
                _context.Database.ExecuteSqlCommand(SQ_005);

                //---------------------------------------------------------------------
                const string SQ_0061 = @"
CREATE PROCEDURE [dbo].[B_0061y]
WITH ENCRYPTION
AS

SET NOCOUNT ON

--A biztonság kedvéért betörlöm a táblákat
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat3]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adat3]
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat4]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adat4]

--10 sorra egészít minden bizonylatot
SELECT az AS az, MIN(a)+10 AS mina,MAX(a)+10 AS maxa, 0 AS [0], 1 AS [1], 2 AS [2], 3 AS [3], 4 AS [4], 5 AS [5], 6 AS [6], 7 AS [7],
8 AS [8], 9 AS [9]
Into dbo.adat3 FROM adat2 GROUP BY az

SET CONCAT_NULL_YIELDS_NULL OFF

SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[0] As a,dbo.adat3.mina,dbo.adat3.maxa
INTO dbo.adat4 from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[0]=adat2.a
ALTER TABLE [dbo].[adat4] ADD 
CONSTRAINT [PK_adat4] PRIMARY KEY  CLUSTERED ([az],[a])  ON [PRIMARY] 
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[1] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[1]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[2] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[2]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[3] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[3]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[4] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[4]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[5] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[5]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[6] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[6]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[7] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[7]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[8] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[8]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[9] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[9]=adat2.a
                    ";
                // When run, B_0061y drops adat3 and adat4 if present. It writes one adat3 row per
                // az with mina = MIN(a)+10, maxa = MAX(a)+10 and constant columns 0 to 9. Ten left
                // joins, one per constant, give every az exactly ten adat4 rows with a from 0 to
                // 9, whose tk, fk, fkn and er are null where the document has no account at that
                // position. For example, an az with accounts at a 0, 1 and 2 gets mina 10, maxa
                // 12, and slots 3 to 9 empty. The primary key on az and a rejects two adat2 rows
                // that share both values, such as one fk under two fkn values.
                _context.Database.ExecuteSqlCommand(SQ_0061);

                //---------------------------------------------------------------------
                const string SQ_0062 = @"
CREATE PROCEDURE [dbo].[B_0062y]
WITH ENCRYPTION
AS

SET NOCOUNT ON

--megcsinálja az alapot
Truncate table dbo.adatx

SET CONCAT_NULL_YIELDS_NULL OFF

select fl,meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,der,a,
tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x0 from adat2 where a=0
select az,mina,maxa,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x1 from adat4 where a=1
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x2 from adat4 where a=2
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x3 from adat4 where a=3
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x4 from adat4 where a=4
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x5 from adat4 where a=5
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x6 from adat4 where a=6
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x7 from adat4 where a=7
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x8 from adat4 where a=8
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x9 from adat4 where a=9

INSERT INTO dbo.adatx
(fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, fkn, dn, tk, er, eer, aer, der, sz, a, mina, maxa, f10, n10, e10, f11, n11, e11, 
f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19)
SELECT #x0.fl,#x0.meg,#x0.rel,#x0.ev,#x0.pd,#x0.az,#x0.aid,#x0.dt,#x0.kcs,#x0.pk,#x0.bs,#x0.ikt,
#x0.bn,#x0.tn,#x0.fk,#x0.fkn,#x0.dn,#x0.tk,#x0.er,#x0.eer,#x0.aer, #x0.der,
SUBSTRING(LTRIM(RTRIM(#x0.f+'  '+#x1.f+'  '+#x2.f+'  '+#x3.f+'  '+#x4.f+'  '+#x5.f+'  '+#x6.f+'  '+#x7.f+'  '
+#x8.f+'  '+#x9.f)),0,356) As sz,
#x0.a,#x1.mina,#x1.maxa,#x0.f As f10,#x0.n As n10,#x0.e As e10, 
#x1.f As f11,#x1.n As n11,#x1.e As e11,#x2.f As f12,#x2.n As n12,#x2.e As e12,
#x3.f As f13,#x3.n As n13,#x3.e As e13,#x4.f As f14,#x4.n As n14,#x4.e As e14,
#x5.f As f15,#x5.n As n15,#x5.e As e15,#x6.f As f16,#x6.n As n16,#x6.e As e16,
#x7.f As f17,#x7.n As n17,#x7.e As e17,#x8.f As f18,#x8.n As n18,#x8.e As e18,
#x9.f As f19,#x9.n As n19,#x9.e As e19
FROM #x0 
INNER JOIN #x1 ON #x0.az = #x1.az INNER JOIN #x2 ON #x0.az = #x2.az 
INNER JOIN #x3 ON #x0.az = #x3.az INNER JOIN #x4 ON #x0.az = #x4.az 
INNER JOIN #x5 ON #x0.az = #x5.az INNER JOIN #x6 ON #x0.az = #x6.az 
INNER JOIN #x7 ON #x0.az = #x7.az INNER JOIN #x8 ON #x0.az = #x8.az 
INNER JOIN #x9 ON #x0.az = #x9.az 

--UPDATE adatx SET sz= '!!!'+ sz Where az IN(SELECT az FROM adat2 GROUP BY az HAVING(MAX(a) > 9))

drop table dbo.adat3
drop table dbo.adat4

                    ";
                // When run, B_0062y truncates adatx and sets CONCAT_NULL_YIELDS_NULL OFF, so empty
                // slots add nothing to strings. It builds #x0 from the a = 0 rows of adat2, which
                // keep every detail column, and #x1 to #x9 from the adat4 slots, each with f = tk,
                // a space and the trimmed fk. The inner joins on az keep only documents that have
                // an a = 0 row. sz joins the ten f values with two spaces, trims them and keeps
                // 355 characters, so T 311, T 466 and K 911 give 'T 311  T 466  K 911'. Because
                // adat3 and adat4 are dropped at the end, B_0061y must run again before the next
                // B_0062y.
                _context.Database.ExecuteSqlCommand(SQ_0062);

                //---------------------------------------------------------------------
                const string SQ_0063 = @"
CREATE PROCEDURE [dbo].[B_0063y]
WITH ENCRYPTION
AS

SET NOCOUNT ON

--Megcsinálja a léptetést
SET CONCAT_NULL_YIELDS_NULL OFF

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adatz]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adatz]

SELECT adat2.fl, adat2.meg, adat2.rel, adat2.ev, adat2.pd, adat2.az, adat2.aid, adat2.dt, adat2.kcs, adat2.pk, adat2.bs, adat2.ikt, adat2.bn, adat2.tn, adat2.fk, 
adat2.fkn, adat2.dn, adat2.tk, adat2.er, adat2.eer, adat2.aer, adat2.der, adatx.sz, adat2.a,adatx.mina,adatx.maxa, 
adatx.f10, adatx.n10, adatx.e10,adatx.f11, adatx.n11, adatx.e11,adatx.f12, adatx.n12, adatx.e12,adatx.f13, adatx.n13, adatx.e13,adatx.f14, adatx.n14, adatx.e14,
adatx.f15, adatx.n15, adatx.e15,adatx.f16, adatx.n16, adatx.e16,adatx.f17, adatx.n17, adatx.e17,adatx.f18, adatx.n18, adatx.e18,adatx.f19, adatx.n19, adatx.e19
INTO dbo.adatz 
FROM adat2 INNER JOIN adatx ON adat2.az = adatx.az
where adat2.a <> 0 -- Csak azt kell mozgatni ami huzogatva lesz

INSERT INTO adatx(fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, fkn, dn, tk, er, eer, aer, der, sz, a, mina, maxa, 
f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, e9, f10, n10, e10,f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, 
f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18)
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 1 AS mina, maxa - 1 AS maxa,
f5='', n5='', e5=NULL, f6='', n6='', e6=NULL,
f7='', n7='', e7=NULL, f8='', n8='', e8=NULL, 
f10 As f9, n10 As n9, e10 As e9,f11 As f10, n11 As n10, e11 As e10,
f12 As f11, n12 As n11, e12 As e11,f13 As f12, n13 As n12, e13 As e12,
f14 As f13, n14 As n13, e14 As e13,f15 As f14, n15 As n14, e15 As e14,
f16 As f15, n16 As n15, e16 As e15,f17 As f16, n17 As n16, e17 As e16,
f18 As f17, n18 As n17, e18 As e17,f19 As f18, n19 As n18, e19 As e18
FROM adatz 
WHERE     (f11 IS NOT NULL) AND (a = 1)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 2 AS mina, maxa - 2 AS maxa, 
f5='', n5='', e5=NULL, f6='', n6='', e6=NULL,
f7='', n7='', e7=NULL, 
   f10 As f8, n10 As n8, e10 As e8,f11 As f9, n11 As n9, e11 As e9,
f12 As f10, n12 As n10, e12 As e10,f13 As f11, n13 As n11, e13 As e11,
f14 As f12, n14 As n12, e14 As e12,f15 As f13, n15 As n13, e15 As e13,
f16 As f14, n16 As n14, e16 As e14,f17 As f15, n17 As n15, e17 As e15,
f18 As f16, n18 As n16, e18 As e16,f19 As f17, n19 As n17, e19 As e17,
f18='', n18='', e18=NULL
FROM adatz 
WHERE     (f12 IS NOT NULL) AND (a = 2)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 3 AS mina, maxa - 3 AS maxa,
f5='', n5='', e5=NULL, f6='', n6='', e6=NULL,
 f10 As f7, n10 As n7, e10 As e7,f11 As f8, n11 As n8, e11 As e8,
f12 As f9, n12 As n9, e12 As e9,f13 As f10, n13 As n10, e13 As e10,
f14 As f11, n14 As n11, e14 As e11,f15 As f12, n15 As n12, e15 As e12,
f16 As f13, n16 As n13, e16 As e13,f17 As f14, n17 As n14, e17 As e14,
f18 As f15, n18 As n15, e18 As e15,f19 As f16, n19 As n16, e19 As e16,
f17='', n17='', e17=NULL, f18='', n18='', e18=NULL
FROM adatz 
WHERE     (f13 IS NOT NULL) AND (a = 3)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 4 AS mina, maxa - 4 AS maxa, 
f5='', n5='', e5=NULL,
f10 As f6, n10 As n6, e10 As e6,f11 As f7, n11 As n7, e11 As e7,
f12 As f8, n12 As n8, e12 As e8,f13 As f9, n13 As n9, e13 As e9,
f14 As f10, n14 As n10, e14 As e10,f15 As f11, n15 As n11, e15 As e11,
f16 As f12, n16 As n12, e16 As e12,f17 As f13, n17 As n13, e17 As e13,
f18 As f14, n18 As n14, e18 As e14,f19 As f15, n19 As n15, e19 As e15,
f16='', n16='', e16=NULL, f17='', n17='', e17=NULL, f18='', n18='', e18=NULL
FROM adatz 
WHERE     (f14 IS NOT NULL) AND (a = 4)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 5 AS mina, maxa - 5 AS maxa, 
f10 As f5, n10 As n5, e10 As e5,f11 As f6, n11 As n6, e11 As e6,
f12 As f7, n12 As n7, e12 As e7,f13 As f8, n13 As n8, e13 As e8,
f14 As f9, n14 As n9, e14 As e9,f15 As f10, n15 As n10, e15 As e10,
f16 As f11, n16 As n11, e16 As e11,f17 As f12, n17 As n12, e17 As e12,
f18 As f13, n18 As n13, e18 As e13,f19 As f14, n19 As n14, e19 As e14,
f15='', n15='', e15=NULL, f16='', n16='', e16=NULL, f17='', n17='', e17=NULL, 
f18='', n18='', e18=NULL
FROM adatz 
WHERE     (f15 IS NOT NULL) AND (a = 5)

---------------------------------------------------------------------------------------------------------------

INSERT INTO adatx(fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, fkn, dn, tk, er, eer, aer, der, sz, a, mina, maxa, 
f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, e9, f10, n10, 
e10, f11, n11, e11, f12, n12, e12, f13, n13, e13)
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 6 AS mina, maxa - 6 AS maxa, 
f1='', n1='', e1=NULL, f2='', n2='', e2=NULL, f3='', n3='', e3=NULL,
f10 As f4, n10 As n4, e10 As e4,f11 As f5, n11 As n5, e11 As e5,
f12 As f6, n12 As n6, e12 As e6,f13 As f7, n13 As n7, e13 As e7,
f14 As f8, n14 As n8, e14 As e8,f15 As f9, n15 As n9, e15 As e9,
f16 As f10, n16 As n10, e16 As e10,f17 As f11, n17 As n11, e17 As e11,
f18 As f12, n18 As n12, e18 As e12,f19 As f13, n19 As n13, e19 As e13
FROM adatz 
WHERE     (f16 IS NOT NULL) AND (a = 6)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 7 AS mina, maxa - 7 AS maxa, 
f1='', n1='', e1=NULL, f2='', n2='', e2=NULL, 
f10 As f3, n10 As n3, e10 As e3,f11 As f4, n11 As n4, e11 As e4,
f12 As f5, n12 As n5, e12 As e5,f13 As f6, n13 As n6, e13 As e6,
f14 As f7, n14 As n7, e14 As e7,f15 As f8, n15 As n8, e15 As e8,
f16 As f9, n16 As n9, e16 As e9,f17 As f10, n17 As n10, e17 As e10,
f18 As f11, n18 As n11, e18 As e11,f19 As f12, n19 As n12, e19 As e12,
f13='', n13='', e13=NULL
FROM adatz 
WHERE     (f17 IS NOT NULL) AND (a = 7)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 8 AS mina, maxa - 8 AS maxa, 
f1='', n1='', e1=NULL,
f10 As f2, n10 As n2, e10 As e2,f11 As f3, n11 As n3, e11 As e3,
f12 As f4, n12 As n4, e12 As e4,f13 As f5, n13 As n5, e13 As e5,
f14 As f6, n14 As n6, e14 As e6,f15 As f7, n15 As n7, e15 As e7,
f16 As f8, n16 As n8, e16 As e8,f17 As f9, n17 As n9, e17 As e9,
f18 As f10, n18 As n10, e18 As e10,f19 As f11, n19 As n11, e19 As e11,
f12='', n12='', e12=NULL, f13='', n13='', e13=NULL
FROM adatz 
WHERE     (f18 IS NOT NULL) AND (a = 8)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a,  
mina - 9 AS mina, maxa - 9 AS maxa, 
f10 As f1, n10 As n1, e10 As e1,f11 As f2, n11 As n2, e11 As e2,
f12 As f3, n12 As n3, e12 As e3,f13 As f4, n13 As n4, e13 As e4,
f14 As f5, n14 As n5, e14 As e5,f15 As f6, n15 As n6, e15 As e6,
f16 As f7, n16 As n7, e16 As e7,f17 As f8, n17 As n8, e17 As e8,
f18 As f9, n18 As n9, e18 As e9,f19 As f10, n19 As n10, e19 As e10,
f11='', n11='', e11=NULL, f12='', n12='', e12=NULL, f13='', n13='', e13=NULL
FROM adatz 
WHERE     (f19 IS NOT NULL) AND (a = 9)

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adatz]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adatz]

-- A 10 fölöttieket is beteszi az adatx-be
INSERT INTO adatx (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a,mina,maxa,sz,f10,n10,e10,f11,n11,e11)
SELECT fl,meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a=0,mina=10,maxa=11,sz='!!! Túl összetett kontír',
f10 = tk+' '+fk, n10 = fkn, e10=er, f11 = '???', n11 = '???', e11=er FROM  adatpark
Truncate table adatpark

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat2]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
truncate table [dbo].[adat2]

-- elkészíti a segéd táblát
Truncate table ad3
SELECT fk,MIN(mina) mina,MAX(maxa) maxa Into #ad1 FROM adatx GROUP BY fk
SELECT fk, SUM(eer) xszektor Into #ad2 FROM adatx WHERE (fl IN (2, 4))GROUP BY fk
SELECT fk, SUM(eer) tablak Into #ad3 FROM adatx WHERE (fl IN (1, 3))GROUP BY fk

INSERT INTO ad3
SELECT #ad1.fk,#ad1.mina,#ad1.maxa,#ad2.xszektor,#ad3.tablak
FROM #ad1 LEFT OUTER JOIN #ad2 ON #ad1.fk = #ad2.fk
	  LEFT OUTER JOIN #ad3 ON #ad1.fk = #ad3.fk
order by #ad1.fk

drop table #ad1
drop table #ad2
drop table #ad3

                    ";
                // When run, B_0063y copies every adat2 row with a <> 0, joined to its document's
                // adatx row, into adatz. For each a = n from 1 to 9, it inserts a copy into adatx
                // whose slots move left by n, so the row's own account lands in f10 and mina and
                // maxa drop by n. For example, a = 2 in a three-account document gives mina 8,
                // maxa 10, f10 moved to f8, f11 to f9 and f12 to f10, with f5 to f7 and f18 blank.
                // Values 6 to 9 need a second INSERT because they fill f1 to f4. A copy is made
                // only if slot f(10+n) is not null, and UNION drops identical rows.
                _context.Database.ExecuteSqlCommand(SQ_0063);

                //---------------------------------------------------------------------
                const string SQ_007 = @"
CREATE  PROCEDURE [dbo].[B_007y]
WITH ENCRYPTION
AS

--UPDATE a SET  cooltext =1 where sor=1 --Jelzi a partner nézetnek is, hogy adatátvétel történt, tehát újra táblát készít
--UPDATE a SET  cooltext =1 where sor=5 --Jelzi a másodlagos nézetnek, hogy adatátvétel történt
--UPDATE a SET  cooltext =1 where sor=6 --Jelzi a másodlagos partner nézetnek, hogy adatátvétel történt: értéke 1 vagy ''

Declare @vanmarfk int --új főkönyvet készít, vagy a régit frissíti
SELECT @vanmarfk = CASE WHEN (SELECT COUNT(fk)FROM fok)>0 THEN 1 ELSE 0 END

if(@vanmarfk=0) 
Begin
INSERT INTO fok(db,fszla,fk,fkn,t,k,e)
SELECT Count(fk) As db, fszla=0,fk,Max(SUBSTRING(fkn,0,200)),SUM(t) AS t,SUM(k) AS k,SUM(t)-SUM(k) AS e FROM adat GROUP BY fk ORDER BY fk
End

if(@vanmarfk=1)
Begin
SELECT * INTO #a FROM [dbo].[fok]
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[fok]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
truncate table [dbo].[fok]
--feltölti a fok-ot
INSERT INTO fok(db,fszla,fk,fkn,t,k,e)
SELECT  Count(fk) As db, fszla=0,fk,Max(SUBSTRING(fkn,0,200)),SUM(t) AS t,SUM(k) AS k,SUM(t)-SUM(k) AS e FROM adat GROUP BY fk ORDER BY fk

UPDATE fok SET 
fszla= CASE WHEN #a.fszla Is Not Null THEN #a.fszla ELSE 0 END,
tem= CASE WHEN #a.tem Is Not Null THEN #a.tem ELSE '' END,
fk1= CASE WHEN #a.fk1 Is Not Null THEN #a.fk1 ELSE '' END,
fkn1= CASE WHEN #a.fkn1 Is Not Null THEN #a.fkn1 ELSE '' END
FROM fok LEFT OUTER JOIN #a ON fok.fk = #a.fk 

drop table #a

End

                    ";
                // When run, B_007y fills fok from adat with one row per fk: the row count, fszla
                // 0, the largest fkn cut to 199 characters, the t and k sums, and e = t - k. For
                // example, fk 311 with rows t 100 and t 50 gives db 2, t 150, k 0, e 150. If fok
                // already had rows, it is copied to #a, truncated and refilled. fszla, tem, fk1
                // and fkn1 are then copied back by fk, with 0 or '' for fk values the old fok
                // lacked, so these columns survive a reload while the totals are recomputed.
                _context.Database.ExecuteSqlCommand(SQ_007);

                //---------------------------------------------------------------------
                const string SQ_D_0010 = @"
Create PROCEDURE [dbo].[D_0010]
WITH ENCRYPTION
AS

-- Navision könyvelő program

--1. lépés a szállító és a vevő pénzügyi tábláit hozzá kell rendelni a tételekhez
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[Tetelek1]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[Tetelek1]

SELECT dbo.Tetelek.*,
c.szallszam As v_szallszam,
c.dn As v_dn,
c.tetelszid As v_tetelszid,
c.kiegyenlitotetelszam As v_kiegyszam,
CASE WHEN c.kiegyenlitotetelszam <>'0' THEN c.kiegyenlitotetelszam ELSE c.tetelszid END v_kcs,
b.szallszam As S_szallszam,
b.dn As s_dn,
b.tetelszid As s_tetelszid,
b.kiegyenlitotetelszam As s_kiegyszam,
CASE WHEN b.kiegyenlitotetelszam <>'0' THEN b.kiegyenlitotetelszam ELSE b.tetelszid END s_kcs2
Into dbo.Tetelek1 FROM  dbo.Tetelek LEFT OUTER JOIN
(select tranzakcioszam, Max(szallszam)szallszam, Max(dn)dn, Max(tetelszid)tetelszid, Max(kiegyenlitotetelszam) kiegyenlitotetelszam From dbo.Szallkiegy group by tranzakcioszam) b
 ON dbo.Tetelek.taranzakcioszam = b.tranzakcioszam LEFT OUTER JOIN
(select tranzakcioszam, Max(szallszam)szallszam, Max(dn)dn, Max(tetelszid)tetelszid, Max(kiegyenlitotetelszam) kiegyenlitotetelszam From dbo.Vevokiegy group by tranzakcioszam) c
 ON dbo.Tetelek.taranzakcioszam = c.tranzakcioszam
Order by dbo.Tetelek.tetelszam
--------------------------------------------------------------------------------------------------------------------------
-- üres devizanem nullra állítása
UPDATE    dbo.Tetelek1 SET s_dn =NULL WHERE (s_dn = '')
UPDATE    dbo.Tetelek1 SET v_dn =NULL WHERE (v_dn = '')--------------------------------------------------------------------------------------------------------------------------
truncate table [dbo].[adat]

INSERT INTO dbo.adat
                      (az,aid,dt,kcs,pk,bs,ikt,tn,fk,fkn,dn,t,k)
select Substring(taranzakcioszam,1,30) az,
Cast(tetelszam As Numeric (18,0)) aid,
CASE WHEN bizdate = '20' THEN Replace(CONVERT(nvarchar(10), konyvdate, 126),'-','.') ELSE Replace(CONVERT(nvarchar(10), bizdate, 126),'-','.') END dt,
CASE WHEN v_kcs Is Null THEN Substring(s_kcs2,1,20) ELSE Substring(v_kcs,1,20) END kcs,
CASE WHEN v_szallszam Is Null THEN Substring(S_szallszam+' '+pkrn,1,20) ELSE Substring(v_szallszam+' '+rovnev,1,20) END pk,
Substring(bizszam,1,20) As bs,
Substring(kulsobizszam,1,20) As ikt,
Substring(megnevezes,1,30)tn,
Substring(dbo.Tetelek1.fkn,1,15) As fk,
Substring(dbo.Szamlak.fkn,1,200) AS fkn,
CASE WHEN v_dn Is Null THEN Substring(s_dn,1,3) ELSE Substring(v_dn,1,3) END dn,
tosszeg t,kosszeg k 
FROM         dbo.Tetelek1 LEFT OUTER JOIN
                      dbo.Szamlak ON dbo.Tetelek1.fkn = dbo.Szamlak.fk LEFT OUTER JOIN
                      dbo.Szallito ON dbo.Tetelek1.S_szallszam = dbo.Szallito.pk LEFT OUTER JOIN
                      dbo.Vevok ON dbo.Tetelek1.v_szallszam = dbo.Vevok.vevokod
Order by dbo.Tetelek1.tetelszam

--A nullás lábak törlése
DELETE FROM dbo.adat
WHERE     (t = 0) AND (k = 0)

-- Bizonylatok szétválasztása

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adatkieg1]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adatkieg1]

select ev,pd,az,aid,aza=Cast(aid As Nvarchar (15)),dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k INTO dbo.adatkieg1 from dbo.adat where tn like 'Közvetlen költség%'order by az,aid

delete FROM dbo.adat where tn like 'Közvetlen költség%'

select * Into #a from dbo.adatkieg1 where Right(aid,1)in(1,3,5,7,9)
delete FROM dbo.adatkieg1 where Right(aid,1)in(1,3,5,7,9)

INSERT INTO dbo.adatkieg1
                      (ev,pd,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k)
select ev,pd,az,aid-1 aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k from #a

drop table #a

--------------
select ev,pd=1,Substring(az+' '+Cast(aid As Nvarchar (15)),0,29) az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k 
into #b from dbo.adatkieg1 where az+Cast(aid As Nvarchar (15)) in(select az+Cast(aid As Nvarchar (15)) from dbo.adatkieg1 group by az+Cast(aid As Nvarchar (15)) having sum(t)-sum(k)= 0)

delete from dbo.adatkieg1 where az+Cast(aid As Nvarchar (15)) in(select az+Cast(aid As Nvarchar (15)) from dbo.adatkieg1 group by az+Cast(aid As Nvarchar (15)) having sum(t)-sum(k)= 0)

INSERT INTO dbo.adatkieg1
                      (ev,pd,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k)
select * from #b order by az,aza

drop table #b
--------------------- a hozzáadás -------------------------------------------------------------------------------
select * Into #c from dbo.adatkieg1 where Right(aza,1)in(1,3,5,7,9) and pd is null 
delete FROM dbo.adatkieg1 where Right(aza,1)in(1,3,5,7,9) and pd is null 

INSERT INTO dbo.adatkieg1
                      (ev,pd,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k)
select ev,pd,az,aid=Cast(aza As Numeric (18,0))+1,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k from #c

drop table #c
------------------
select ev,pd=1,Substring(az+' '+Cast(aid As Nvarchar (15)),0,29) az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k 
into #d from dbo.adatkieg1 where az+Cast(aid As Nvarchar (15)) 
in(select az+Cast(aid As Nvarchar (15)) from dbo.adatkieg1 group by az+Cast(aid As Nvarchar (15)) having sum(t)-sum(k)= 0) and pd is null

delete from dbo.adatkieg1 where az+Cast(aid As Nvarchar (15)) 
in(select az+Cast(aid As Nvarchar (15)) from dbo.adatkieg1 group by az+Cast(aid As Nvarchar (15)) having sum(t)-sum(k)= 0) and pd is null

INSERT INTO dbo.adatkieg1
                      (ev,pd,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k)
select * from #d order by az,aza

drop table #d
----------------------------- Hozzá ad 3-at ------------------------------------------------------------------------
select * Into #e from dbo.adatkieg1 where Right(aza,1)in(1,3,5,7,9) and pd is null 
delete FROM dbo.adatkieg1 where Right(aza,1)in(1,3,5,7,9) and pd is null 

INSERT INTO dbo.adatkieg1
                      (ev,pd,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k)
select ev,pd,az,aid=Cast(aza As Numeric (18,0))+3,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k from #e

drop table #e
------------------
select ev,pd=1,Substring(az+' '+Cast(aid As Nvarchar (15)),0,29) az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k 
into #f from dbo.adatkieg1 where az+Cast(aid As Nvarchar (15)) 
in(select az+Cast(aid As Nvarchar (15)) from dbo.adatkieg1 group by az+Cast(aid As Nvarchar (15)) having sum(t)-sum(k)= 0) and pd is null

delete from dbo.adatkieg1 where az+Cast(aid As Nvarchar (15)) 
in(select az+Cast(aid As Nvarchar (15)) from dbo.adatkieg1 group by az+Cast(aid As Nvarchar (15)) having sum(t)-sum(k)= 0) and pd is null

INSERT INTO dbo.adatkieg1
                      (ev,pd,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k)
select * from #f order by az,aza

drop table #f

----------------------------- Hozzá ad 5-at ------------------------------------------------------------------------
select * Into #g from dbo.adatkieg1 where Right(aza,1)in(1,3,5,7,9) and pd is null 
delete FROM dbo.adatkieg1 where Right(aza,1)in(1,3,5,7,9) and pd is null 

INSERT INTO dbo.adatkieg1
                      (ev,pd,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k)
select ev,pd,az,aid=Cast(aza As Numeric (18,0))+5,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k from #g

drop table #g
------------------
select ev,pd=1,Substring(az+' '+Cast(aid As Nvarchar (15)),0,29) az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k 
into #h from dbo.adatkieg1 where az+Cast(aid As Nvarchar (15)) 
in(select az+Cast(aid As Nvarchar (15)) from dbo.adatkieg1 group by az+Cast(aid As Nvarchar (15)) having sum(t)-sum(k)= 0) and pd is null

delete from dbo.adatkieg1 where az+Cast(aid As Nvarchar (15)) 
in(select az+Cast(aid As Nvarchar (15)) from dbo.adatkieg1 group by az+Cast(aid As Nvarchar (15)) having sum(t)-sum(k)= 0) and pd is null

INSERT INTO dbo.adatkieg1
                      (ev,pd,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k)
select * from #h order by az,aza

drop table #h

INSERT INTO dbo.adat
                      (ev,pd,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k)
select ev,pd=null,az,aid,aza,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,t,k from dbo.adatkieg1 order by az,aza

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adatkieg1]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adatkieg1]

                    ";
                // When run, D_0010 rebuilds adat from Tetelek joined to its supplier and customer
                // tables, preferring the customer-side kcs, pk and dn, and deletes lines where t
                // and k are both 0. Lines whose tn starts with 'Közvetlen költség' move to
                // adatkieg1. There each odd aid is paired with a neighbour, and a pair whose t and
                // k balance becomes its own document: pd is set to 1 and az gets a space and the
                // aid, cut to 28 characters. For example, az X with aid 40 (t 100) and aid 41 (k
                // 100) becomes 'X 40'. Unmatched odd lines then try aza+1, +3 and +5, and all
                // lines return to adat with pd null.
                _context.Database.ExecuteSqlCommand(SQ_D_0010);

                //---------------------------------------------------------------------
                const string SQ_D_0035 = @"
Create PROCEDURE [dbo].[D_0035]
WITH ENCRYPTION
AS

-- SAP B. ONE

UPDATE dbo.inv1
   SET dscription = Replace(dscription,char(13),'')
UPDATE dbo.oact
   SET acctname = Replace(acctname,char(13),'')
UPDATE dbo.ocrd
   SET cardname = Replace(cardname,char(13),'')
UPDATE dbo.pch1
   SET dscription  = Replace(dscription ,char(13),'')
UPDATE dbo.rct2
   SET invtype  = Replace(invtype ,char(13),'')
UPDATE dbo.rct2
   SET invtype  = Replace(invtype ,char(13),'')

   --előfordult, hogy nem volt semmi az összeg helyén, ezt javítja az update, hogy a convert ne akadjon ki
UPDATE [dbo].[jdt1] SET [debit] = 0 WHERE debit =''
UPDATE [dbo].[jdt1] SET [credit] = 0 WHERE credit =''

truncate table [dbo].[adat]

DELETE FROM dbo.jdt1 where TransType =-3 --Zárónaplók törlése

INSERT INTO  [dbo].[adat](az,dt,kcs,pk,bn,tn,fk,fkn,dn,t,k)         
select Cast(t0.TransId As Nvarchar (30)) az, 
Replace(CONVERT(nvarchar(10), t0.refdate, 126),'-','.') dt,
Cast(case t0.TransType when 24 then t0.baseref when 46 then t0.baseref when 13 then t5.docnum when 18 then t6.docnum when 203 
then t5.docnum when 19 then t5.docnum when 204 then t6.docnum when 14 then t6.docnum end As Nvarchar (20)) kcs, 
Cast(t3.cardcode + t3.cardname As Nvarchar (20)) pk,
Cast(t0.linememo As Nvarchar (30)) bn,
Cast(isnull(t1.dscription ,t2.dscription) As Nvarchar (30)) tn,
Cast(t0.account As Nvarchar (13)) fk,
Cast(t4.acctname As Nvarchar (100)) fkn,
Cast(t0.fccurrency As Nvarchar (3)) dn,
Cast(REPLACE(t0.debit,',','.') As numeric (18,2)) t,
Cast(REPLACE(t0.credit,',','.') As numeric (18,2)) k
from dbo.jdt1 t0
left join (select docentry, acctcode, max(dscription) dscription from dbo.pch1  
group by docentry, acctcode) t1 on t0.baseref = t1.docentry and t0.account=t1.acctcode and t0.transtype = 18
left join (select docentry, acctcode, max(dscription) dscription from dbo.inv1  
group by docentry, acctcode) t2 on t0.baseref = t2.docentry and t0.account=t2.acctcode and t0.transtype = 13
left join dbo.ocrd t3 on t0.shortname = t3.cardcode
left join dbo.oact t4 on t0.account = t4.acctcode
left join (select max(docnum) docnum, docentry, invtype from dbo.rct2 group by docentry, invtype) 
	t5 on t5.docentry = t0.baseref and t5.invtype = t0.transtype
left join (select max(docnum) docnum, docentry, invtype from dbo.vpm2 group by docentry, invtype) 
	t6 on t6.docentry = t0.baseref and t6.invtype = t0.transtype 
                    ";
                // When run, D_0035 strips char(13) from description and name columns and sets
                // empty debit and credit to 0 so that their numeric cast does not fail. It then
                // truncates adat and deletes jdt1 rows with TransType -3 from jdt1 itself. The
                // remaining jdt1 rows load into adat with az = TransId and dt written as
                // year.month.day. kcs is baseref for types 24 and 46, the rct2 docnum for 13, 19
                // and 203, the vpm2 docnum for 14, 18 and 204, and null otherwise. tn comes from
                // pch1 for type 18 and from inv1 for type 13. Amounts swap ',' for '.' before the
                // cast to numeric(18,2), so '1234,50' becomes 1234.50.
                _context.Database.ExecuteSqlCommand(SQ_D_0035);

                //---------------------------------------------------------------------

                return "";
            }
            catch (Exception ex)
            {

                // Only the exception's Message comes back; the stack trace and inner exceptions
                // are dropped. A non-empty string is the only sign of failure the caller gets, and
                // it does not say how many procedures were created before the error.
                return ex.Message;
            }
        }
        //---------------------------------------------------------------------
        //--------------------------------------------
        //---------------------------------------------------------------------

        //---------------------------------------------------------------------
        //---------------------------------------------------------------------
        public static string EljarasokMentese1(Context _context)
        {
            // Creates the z chain in the same order and with the same stop-at-first-error
            // behaviour as EljarasokMentese, but it creates no loader procedure. The z procedures
            // read and write the same tables as the y chain: adat, adat2, adat3, adat4, adatx,
            // adatpark, ad3 and fok.
            try
            {
                //---------------------------------------------------------------------
                const string SQ_005 = @"
CREATE PROCEDURE [dbo].[B_005z]
WITH ENCRYPTION
AS

SET NOCOUNT ON

UPDATE adat SET fk ='000' ,fkn='xxx' WHERE fk is null -- azokat a főkönyviszámokat keresi meg ahol nincs ilyen

-- declare @T Nvarchar(1),@K Nvarchar(1)
-- select @T=Left(LTRIM(cooltext),1) from APS11.dbo.a where sor=3
-- select @K=Right(RTRIM(cooltext),1) from APS11.dbo.a where sor=3

-- Kitörli azokat a tételeket ahol összesítve ugyanazon a főkönyvi számlán ugyanannyi a tartozi és a követel összeg is
--Pl T 491 100
--   K 491 100
delete from adat where az+fk in(select az+fk From adat Group by az, fk having sum(t) - sum(k)=0) 

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat0]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adat0]
SELECT az,fk,Sum(t) t,Sum(k) k INTO dbo.adat0 FROM adat GROUP BY az,fk order by az,fk
------------------------------------------------------------------------------------------------ 
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat2]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
truncate table [dbo].[adat2]

INSERT INTO adat2
(fl,meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,der,a)
SELECT fl=0,meg='',rel='',ev,pd,az,
CASE WHEN aid IS NULL THEN 0 ELSE aid END aid,
CASE WHEN dt  IS NULL THEN '2000.01.01' ELSE dt            END dt,
CASE WHEN kcs IS NULL THEN '' ELSE REPLACE(kcs, '''', ' ') END kcs,
CASE WHEN pk  IS NULL THEN '' ELSE REPLACE(pk , '''', ' ') END pk,
CASE WHEN bs  IS NULL THEN '' ELSE REPLACE(bs , '''', ' ') END bs,
CASE WHEN ikt IS NULL THEN '' ELSE REPLACE(ikt, '''', ' ') END ikt,
CASE WHEN bn  IS NULL THEN '' ELSE REPLACE(bn , '''', ' ') END bn,
CASE WHEN tn  IS NULL THEN '' ELSE REPLACE(tn , '''', ' ') END tn,
fk,CASE WHEN fkn  IS NULL THEN '' ELSE REPLACE(fkn, '''', ' ') END fkn,
CASE WHEN dn IS NULL THEN '' ELSE REPLACE(dn, '''', ' ') END dn,
tk,er,CASE tk WHEN 'T' THEN er ELSE -er END AS eer,ABS(er) aer,der,a
FROM (SELECT ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn, 
tk = CASE tsz WHEN 1 THEN CASE k WHEN 0 THEN 'T' ELSE 'K' END
ELSE CASE WHEN ABS(t)>ABS(k) THEN 'T' ELSE 'K' END END,
er = CASE tsz WHEN 1 THEN CASE k WHEN 0 THEN t ELSE k END 
ELSE CASE WHEN ABS(t)>ABS(k) THEN t-k ELSE k-t END END,der,
(SELECT count(*) FROM adat0 b WHERE a.az=b.az and a.fk>b.fk) a
FROM (SELECT MAX(ev) AS ev, MAX(pd) AS pd, az AS az, MIN(aid) AS aid, MAX(dt) AS dt, MAX(kcs) AS kcs, MAX(pk) AS pk, MAX(bs) AS bs, MAX(ikt) AS ikt, MAX(bn) 
AS bn, MAX(tn) AS tn, SUBSTRING(fk,0,14) AS fk, SUBSTRING(fkn,0,15) AS fkn, MAX(dn) AS dn,SUM(aer) AS der, SUM(t) AS t, SUM(k) AS k, CASE WHEN SUM(t) <>0 and SUM(k) <>0  THEN 2 ELSE 1 END tsz
FROM adat GROUP BY az, fk, fkn) a ) b
-------------------------------------------------------------------------------------------------------
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat0]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adat0]

-- Visszatörli a beírt jeleket, hogy újra ki tudja számolni és meg tudja jelölni
-- Előfordulhat, hogy javították. Ilyenkor újra kell számolni és ha kijavult, nem kapja meg a régi hibakódot.
UPDATE adat2 SET fl='',meg='' Where fl =2

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adatpark]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
truncate table [dbo].[adatpark]

--Kiszedi azokat a bizonylatokat amelyek féllábasak
INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl='2',meg='1. Problem',rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (Select az FROM adat2 GROUP BY az HAVING (COUNT(az) = 1))
DELETE FROM adat2 WHERE az IN(Select az FROM adat2 GROUP BY az HAVING (COUNT(az) = 1))

-- Kiszedi azokat a tételeket, ahol nincs meg a t-k egyensúly

INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl='2',meg='2. Problem',rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (select az from adat2 group by az Having(sum(eer)<>0))
DELETE FROM adat2 WHERE az IN(select az from adat2 group by az Having(sum(eer)<>0))


--Kiszedi a főkönyvi szám nélküli tételeket
INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl='2',meg='3. Problem',rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (select az from adat where fk='000' and fkn='xxx')
DELETE FROM adat2 WHERE az IN(select az from adat where fk='000' and fkn='xxx')

-- azokat a bizonylatokat is kiszedi, ahol az egyik láb nulla
--mert az elemzéslap osztásánál nem tud 0-val osztani és kibukik
INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl='2',meg='4. Problem',rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (SELECT az FROM adat2 WHERE er = 0)
--Update adatpark Set fl=2
DELETE FROM adat2 WHERE(az IN(SELECT az FROM adat2 WHERE er = 0))

-- A 10 fölöttieket kiteszi !! az érték azért 9 mert nullától kezdődik a számozás
INSERT INTO adatpark (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a)
SELECT fl,meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a
FROM adat2 where az In (Select az FROM adat2 GROUP BY az HAVING (MAX(a) > 9))
DELETE FROM adat2 WHERE(az IN(SELECT az FROM adat2 GROUP BY az HAVING(MAX(a) > 9)))
";
                // B_005z has the same body as B_005y. After filling adat2, it truncates adatpark
                // and moves whole documents there in a fixed order. Each step deletes what it
                // moved, so a document is parked once, under the first rule it fails. '1. Problem'
                // is a document with one row; '2. Problem' is one whose eer does not sum to 0; '3.
                // Problem' is an az that has a '000'/'xxx' placeholder row in adat; '4. Problem'
                // is one with any row whose er is 0. Last, documents whose highest a exceeds 9
                // (more than ten accounts) are moved with their adat2 fl and meg. For example, T
                // 311 100 with K 911 90 sums eer to 10 and is parked as '2. Problem'.
                _context.Database.ExecuteSqlCommand(SQ_005);

                //---------------------------------------------------------------------
                const string SQ_0061 = @"
CREATE PROCEDURE [dbo].[B_0061z]
WITH ENCRYPTION
AS

SET NOCOUNT ON

--A biztonság kedvéért betörlöm a táblákat
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat3]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adat3]
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat4]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adat4]

--10 sorra egészít minden bizonylatot
SELECT az AS az, MIN(a)+10 AS mina,MAX(a)+10 AS maxa, 0 AS [0], 1 AS [1], 2 AS [2], 3 AS [3], 4 AS [4], 5 AS [5], 6 AS [6], 7 AS [7],
8 AS [8], 9 AS [9]
Into dbo.adat3 FROM adat2 GROUP BY az

SET CONCAT_NULL_YIELDS_NULL OFF

SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[0] As a,dbo.adat3.mina,dbo.adat3.maxa
INTO dbo.adat4 from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[0]=adat2.a
ALTER TABLE [dbo].[adat4] ADD 
CONSTRAINT [PK_adat4] PRIMARY KEY  CLUSTERED ([az],[a])  ON [PRIMARY] 
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[1] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[1]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[2] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[2]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[3] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[3]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[4] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[4]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[5] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[5]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[6] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[6]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[7] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[7]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[8] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[8]=adat2.a
INSERT INTO dbo.adat4 (az, tk, fk, fkn, er, a, mina, maxa)
SELECT dbo.adat3.az,adat2.tk,adat2.fk,adat2.fkn,adat2.er,dbo.adat3.[9] As a,dbo.adat3.mina,dbo.adat3.maxa
from dbo.adat3 left join adat2 On dbo.adat3.az=adat2.az and dbo.adat3.[9]=adat2.a

";
                // B_0061z has the same body as B_0061y. adat4's slot numbers come from adat3's
                // constant columns, not from adat2. A document with fewer than ten accounts
                // therefore still gets a row for each slot from 0 to 9, which is what keeps it
                // through B_0062z's inner joins on #x1 to #x9.
                _context.Database.ExecuteSqlCommand(SQ_0061);

                //---------------------------------------------------------------------
                const string SQ_0062 = @"
CREATE PROCEDURE [dbo].[B_0062z]
WITH ENCRYPTION
AS

SET NOCOUNT ON

--megcsinálja az alapot    !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!
--Truncate table dbo.adatx

SET CONCAT_NULL_YIELDS_NULL OFF

select fl,meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,der,a,
tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x0 from adat2 where a=0
select az,mina,maxa,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x1 from adat4 where a=1
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x2 from adat4 where a=2
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x3 from adat4 where a=3
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x4 from adat4 where a=4
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x5 from adat4 where a=5
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x6 from adat4 where a=6
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x7 from adat4 where a=7
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x8 from adat4 where a=8
select az,tk + ' ' + LTRIM(RTRIM(fk)) AS f,fkn AS n,er AS e Into #x9 from adat4 where a=9

INSERT INTO dbo.adatx
(fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, fkn, dn, tk, er, eer, aer, der, sz, a, mina, maxa, f10, n10, e10, f11, n11, e11, 
f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19)
SELECT #x0.fl,#x0.meg,#x0.rel,#x0.ev,#x0.pd,#x0.az,#x0.aid,#x0.dt,#x0.kcs,#x0.pk,#x0.bs,#x0.ikt,
#x0.bn,#x0.tn,#x0.fk,#x0.fkn,#x0.dn,#x0.tk,#x0.er,#x0.eer,#x0.aer, #x0.der,
SUBSTRING(LTRIM(RTRIM(#x0.f+'  '+#x1.f+'  '+#x2.f+'  '+#x3.f+'  '+#x4.f+'  '+#x5.f+'  '+#x6.f+'  '+#x7.f+'  '
+#x8.f+'  '+#x9.f)),0,356) As sz,
#x0.a,#x1.mina,#x1.maxa,#x0.f As f10,#x0.n As n10,#x0.e As e10, 
#x1.f As f11,#x1.n As n11,#x1.e As e11,#x2.f As f12,#x2.n As n12,#x2.e As e12,
#x3.f As f13,#x3.n As n13,#x3.e As e13,#x4.f As f14,#x4.n As n14,#x4.e As e14,
#x5.f As f15,#x5.n As n15,#x5.e As e15,#x6.f As f16,#x6.n As n16,#x6.e As e16,
#x7.f As f17,#x7.n As n17,#x7.e As e17,#x8.f As f18,#x8.n As n18,#x8.e As e18,
#x9.f As f19,#x9.n As n19,#x9.e As e19
FROM #x0 
INNER JOIN #x1 ON #x0.az = #x1.az INNER JOIN #x2 ON #x0.az = #x2.az 
INNER JOIN #x3 ON #x0.az = #x3.az INNER JOIN #x4 ON #x0.az = #x4.az 
INNER JOIN #x5 ON #x0.az = #x5.az INNER JOIN #x6 ON #x0.az = #x6.az 
INNER JOIN #x7 ON #x0.az = #x7.az INNER JOIN #x8 ON #x0.az = #x8.az 
INNER JOIN #x9 ON #x0.az = #x9.az 

--UPDATE adatx SET sz= '!!!'+ sz Where az IN(SELECT az FROM adat2 GROUP BY az HAVING(MAX(a) > 9))

drop table dbo.adat3
drop table dbo.adat4
";
                // B_0062z matches B_0062y, except that adatx is not truncated first because that
                // line is a comment. Rows from earlier runs stay, and the new documents are added
                // beside them. B_0063z joins adat2 to adatx by az alone, so each adatx row already
                // holding that az yields its own shifted copies.
                _context.Database.ExecuteSqlCommand(SQ_0062);

                //---------------------------------------------------------------------
                const string SQ_0063 = @"
CREATE PROCEDURE [dbo].[B_0063z]
WITH ENCRYPTION
AS

SET NOCOUNT ON

--Megcsinálja a léptetést
SET CONCAT_NULL_YIELDS_NULL OFF

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adatz]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adatz]

SELECT adat2.fl, adat2.meg, adat2.rel, adat2.ev, adat2.pd, adat2.az, adat2.aid, adat2.dt, adat2.kcs, adat2.pk, adat2.bs, adat2.ikt, adat2.bn, adat2.tn, adat2.fk, 
adat2.fkn, adat2.dn, adat2.tk, adat2.er, adat2.eer, adat2.aer, adat2.der, adatx.sz, adat2.a,adatx.mina,adatx.maxa, 
adatx.f10, adatx.n10, adatx.e10,adatx.f11, adatx.n11, adatx.e11,adatx.f12, adatx.n12, adatx.e12,adatx.f13, adatx.n13, adatx.e13,adatx.f14, adatx.n14, adatx.e14,
adatx.f15, adatx.n15, adatx.e15,adatx.f16, adatx.n16, adatx.e16,adatx.f17, adatx.n17, adatx.e17,adatx.f18, adatx.n18, adatx.e18,adatx.f19, adatx.n19, adatx.e19
INTO dbo.adatz 
FROM adat2 INNER JOIN adatx ON adat2.az = adatx.az
where adat2.a <> 0 -- Csak azt kell mozgatni ami huzogatva lesz

INSERT INTO adatx(fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, fkn, dn, tk, er, eer, aer, der, sz, a, mina, maxa, 
f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, e9, f10, n10, e10,f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, 
f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18)
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 1 AS mina, maxa - 1 AS maxa,
f5='', n5='', e5=NULL, f6='', n6='', e6=NULL,
f7='', n7='', e7=NULL, f8='', n8='', e8=NULL, 
f10 As f9, n10 As n9, e10 As e9,f11 As f10, n11 As n10, e11 As e10,
f12 As f11, n12 As n11, e12 As e11,f13 As f12, n13 As n12, e13 As e12,
f14 As f13, n14 As n13, e14 As e13,f15 As f14, n15 As n14, e15 As e14,
f16 As f15, n16 As n15, e16 As e15,f17 As f16, n17 As n16, e17 As e16,
f18 As f17, n18 As n17, e18 As e17,f19 As f18, n19 As n18, e19 As e18
FROM adatz 
WHERE     (f11 IS NOT NULL) AND (a = 1)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 2 AS mina, maxa - 2 AS maxa, 
f5='', n5='', e5=NULL, f6='', n6='', e6=NULL,
f7='', n7='', e7=NULL, 
   f10 As f8, n10 As n8, e10 As e8,f11 As f9, n11 As n9, e11 As e9,
f12 As f10, n12 As n10, e12 As e10,f13 As f11, n13 As n11, e13 As e11,
f14 As f12, n14 As n12, e14 As e12,f15 As f13, n15 As n13, e15 As e13,
f16 As f14, n16 As n14, e16 As e14,f17 As f15, n17 As n15, e17 As e15,
f18 As f16, n18 As n16, e18 As e16,f19 As f17, n19 As n17, e19 As e17,
f18='', n18='', e18=NULL
FROM adatz 
WHERE     (f12 IS NOT NULL) AND (a = 2)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 3 AS mina, maxa - 3 AS maxa,
f5='', n5='', e5=NULL, f6='', n6='', e6=NULL,
 f10 As f7, n10 As n7, e10 As e7,f11 As f8, n11 As n8, e11 As e8,
f12 As f9, n12 As n9, e12 As e9,f13 As f10, n13 As n10, e13 As e10,
f14 As f11, n14 As n11, e14 As e11,f15 As f12, n15 As n12, e15 As e12,
f16 As f13, n16 As n13, e16 As e13,f17 As f14, n17 As n14, e17 As e14,
f18 As f15, n18 As n15, e18 As e15,f19 As f16, n19 As n16, e19 As e16,
f17='', n17='', e17=NULL, f18='', n18='', e18=NULL
FROM adatz 
WHERE     (f13 IS NOT NULL) AND (a = 3)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 4 AS mina, maxa - 4 AS maxa, 
f5='', n5='', e5=NULL,
f10 As f6, n10 As n6, e10 As e6,f11 As f7, n11 As n7, e11 As e7,
f12 As f8, n12 As n8, e12 As e8,f13 As f9, n13 As n9, e13 As e9,
f14 As f10, n14 As n10, e14 As e10,f15 As f11, n15 As n11, e15 As e11,
f16 As f12, n16 As n12, e16 As e12,f17 As f13, n17 As n13, e17 As e13,
f18 As f14, n18 As n14, e18 As e14,f19 As f15, n19 As n15, e19 As e15,
f16='', n16='', e16=NULL, f17='', n17='', e17=NULL, f18='', n18='', e18=NULL
FROM adatz 
WHERE     (f14 IS NOT NULL) AND (a = 4)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 5 AS mina, maxa - 5 AS maxa, 
f10 As f5, n10 As n5, e10 As e5,f11 As f6, n11 As n6, e11 As e6,
f12 As f7, n12 As n7, e12 As e7,f13 As f8, n13 As n8, e13 As e8,
f14 As f9, n14 As n9, e14 As e9,f15 As f10, n15 As n10, e15 As e10,
f16 As f11, n16 As n11, e16 As e11,f17 As f12, n17 As n12, e17 As e12,
f18 As f13, n18 As n13, e18 As e13,f19 As f14, n19 As n14, e19 As e14,
f15='', n15='', e15=NULL, f16='', n16='', e16=NULL, f17='', n17='', e17=NULL, 
f18='', n18='', e18=NULL
FROM adatz 
WHERE     (f15 IS NOT NULL) AND (a = 5)

---------------------------------------------------------------------------------------------------------------

INSERT INTO adatx(fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, fkn, dn, tk, er, eer, aer, der, sz, a, mina, maxa, 
f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, e9, f10, n10, 
e10, f11, n11, e11, f12, n12, e12, f13, n13, e13)
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 6 AS mina, maxa - 6 AS maxa, 
f1='', n1='', e1=NULL, f2='', n2='', e2=NULL, f3='', n3='', e3=NULL,
f10 As f4, n10 As n4, e10 As e4,f11 As f5, n11 As n5, e11 As e5,
f12 As f6, n12 As n6, e12 As e6,f13 As f7, n13 As n7, e13 As e7,
f14 As f8, n14 As n8, e14 As e8,f15 As f9, n15 As n9, e15 As e9,
f16 As f10, n16 As n10, e16 As e10,f17 As f11, n17 As n11, e17 As e11,
f18 As f12, n18 As n12, e18 As e12,f19 As f13, n19 As n13, e19 As e13
FROM adatz 
WHERE     (f16 IS NOT NULL) AND (a = 6)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 7 AS mina, maxa - 7 AS maxa, 
f1='', n1='', e1=NULL, f2='', n2='', e2=NULL, 
f10 As f3, n10 As n3, e10 As e3,f11 As f4, n11 As n4, e11 As e4,
f12 As f5, n12 As n5, e12 As e5,f13 As f6, n13 As n6, e13 As e6,
f14 As f7, n14 As n7, e14 As e7,f15 As f8, n15 As n8, e15 As e8,
f16 As f9, n16 As n9, e16 As e9,f17 As f10, n17 As n10, e17 As e10,
f18 As f11, n18 As n11, e18 As e11,f19 As f12, n19 As n12, e19 As e12,
f13='', n13='', e13=NULL
FROM adatz 
WHERE     (f17 IS NOT NULL) AND (a = 7)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a, 
mina - 8 AS mina, maxa - 8 AS maxa, 
f1='', n1='', e1=NULL,
f10 As f2, n10 As n2, e10 As e2,f11 As f3, n11 As n3, e11 As e3,
f12 As f4, n12 As n4, e12 As e4,f13 As f5, n13 As n5, e13 As e5,
f14 As f6, n14 As n6, e14 As e6,f15 As f7, n15 As n7, e15 As e7,
f16 As f8, n16 As n8, e16 As e8,f17 As f9, n17 As n9, e17 As e9,
f18 As f10, n18 As n10, e18 As e10,f19 As f11, n19 As n11, e19 As e11,
f12='', n12='', e12=NULL, f13='', n13='', e13=NULL
FROM adatz 
WHERE     (f18 IS NOT NULL) AND (a = 8)
UNION
SELECT fl, meg, rel, ev, pd, az, aid, dt, kcs, pk, bs, ikt, bn, tn, fk, 
fkn, dn, tk, er, eer, aer, der, sz, a,  
mina - 9 AS mina, maxa - 9 AS maxa, 
f10 As f1, n10 As n1, e10 As e1,f11 As f2, n11 As n2, e11 As e2,
f12 As f3, n12 As n3, e12 As e3,f13 As f4, n13 As n4, e13 As e4,
f14 As f5, n14 As n5, e14 As e5,f15 As f6, n15 As n6, e15 As e6,
f16 As f7, n16 As n7, e16 As e7,f17 As f8, n17 As n8, e17 As e8,
f18 As f9, n18 As n9, e18 As e9,f19 As f10, n19 As n10, e19 As e10,
f11='', n11='', e11=NULL, f12='', n12='', e12=NULL, f13='', n13='', e13=NULL
FROM adatz 
WHERE     (f19 IS NOT NULL) AND (a = 9)

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adatz]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [dbo].[adatz]

-- A 10 fölöttieket is beteszi az adatx-be
INSERT INTO adatx (fl, meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a,mina,maxa,sz,f10,n10,e10,f11,n11,e11)
SELECT fl,meg,rel,ev,pd,az,aid,dt,kcs,pk,bs,ikt,bn,tn,fk,fkn,dn,tk,er,eer,aer,a=0,mina=10,maxa=11,sz='!!! Túl összetett kontír',
f10 = tk+' '+fk, n10 = fkn, e10=er, f11 = '???', n11 = '???', e11=er FROM  adatpark
Truncate table adatpark

if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat2]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
truncate table [dbo].[adat2]

-- elkészíti a segéd táblát
Truncate table ad3
SELECT fk,MIN(mina) mina,MAX(maxa) maxa Into #ad1 FROM adatx GROUP BY fk
SELECT fk, SUM(eer) xszektor Into #ad2 FROM adatx WHERE (fl IN (2, 4))GROUP BY fk
SELECT fk, SUM(eer) tablak Into #ad3 FROM adatx WHERE (fl IN (1, 3))GROUP BY fk

INSERT INTO ad3
SELECT #ad1.fk,#ad1.mina,#ad1.maxa,#ad2.xszektor,#ad3.tablak
FROM #ad1 LEFT OUTER JOIN #ad2 ON #ad1.fk = #ad2.fk
	  LEFT OUTER JOIN #ad3 ON #ad1.fk = #ad3.fk
order by #ad1.fk

drop table #ad1
drop table #ad2
drop table #ad3
";
                // B_0063z has the same body as B_0063y. After shifting, it drops adatz and appends
                // each adatpark row to adatx as a separate entry: a 0, mina 10, maxa 11, the fixed
                // warning text in sz, its account in f10, and '???' in f11 with the same er. It
                // then empties adatpark and adat2. ad3 is rebuilt with one row per fk in adatx,
                // holding the lowest mina, the highest maxa, and eer summed over fl 2 or 4 and
                // over fl 1 or 3. The left joins leave a sum null when the fk has no such row. For
                // example, fk 311 with mina 10 and 8 and maxa 12 and 10 gives 8 and 12.
                _context.Database.ExecuteSqlCommand(SQ_0063);

                //---------------------------------------------------------------------
                const string SQ_007 = @"
CREATE  PROCEDURE [dbo].[B_007z]
WITH ENCRYPTION
AS

Declare @vanmarfk int --új főkönyvet készít, vagy a régit frissíti
SELECT @vanmarfk = CASE WHEN (SELECT COUNT(fk)FROM fok)>0 THEN 1 ELSE 0 END

if(@vanmarfk=0) 
Begin
INSERT INTO fok(db,fszla,fk,fkn,t,k,e)
SELECT Count(fk) As db, fszla=0,fk,Max(SUBSTRING(fkn,0,200)),SUM(t) AS t,SUM(k) AS k,SUM(t)-SUM(k) AS e FROM adat GROUP BY fk ORDER BY fk
End

if(@vanmarfk=1)
Begin
SELECT * INTO #a FROM [dbo].[fok]
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[fok]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
truncate table [dbo].[fok]
--feltölti a fok-ot
INSERT INTO fok(db,fszla,fk,fkn,t,k,e)
SELECT  Count(fk) As db, fszla=0,fk,Max(SUBSTRING(fkn,0,200)),SUM(t) AS t,SUM(k) AS k,SUM(t)-SUM(k) AS e FROM adat GROUP BY fk ORDER BY fk

UPDATE fok SET 
fszla= CASE WHEN #a.fszla Is Not Null THEN #a.fszla ELSE 0 END,
tem= CASE WHEN #a.tem Is Not Null THEN #a.tem ELSE '' END,
fk1= CASE WHEN #a.fk1 Is Not Null THEN #a.fk1 ELSE '' END,
fkn1= CASE WHEN #a.fkn1 Is Not Null THEN #a.fkn1 ELSE '' END
FROM fok LEFT OUTER JOIN #a ON fok.fk = #a.fk 

drop table #a

End


";
                // B_007z runs the same statements as B_007y. The old fszla, tem, fk1 and fkn1
                // values are held only in the temporary table #a for the length of the run. An fk
                // that no longer appears in adat is not reinserted into fok, so its saved values
                // are gone after the reload.
                _context.Database.ExecuteSqlCommand(SQ_007);

                //---------------------------------------------------------------------

                return "";
            }
            catch (Exception ex)
            {
                // If B_0061z fails, for example, B_005z stays created while B_0062z, B_0063z and
                // B_007z are never created. Calling the method again then stops at B_005z because
                // that name already exists, so the message returned is the only clue to which step
                // failed.
                return ex.Message;
            }
        }
    }
}
