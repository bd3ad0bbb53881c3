#!/usr/bin/env python3
# Stands in for nothing: a maintenance check. Lists the localization keys the app reads (getVal("..."),
# LocalizeText .key = "...", key-like literals) plus the keys the server stand-in itself sends, and
# reports which of them each table in data/localization/ lacks.
#   python3 stubs/Server/tools/check_keys.py [--list]
import json, os, re, sys

here = os.path.dirname(os.path.abspath(__file__))
server = os.path.dirname(here)
src = os.path.join(server, '..', '..', 'src')

pats = [re.compile(r'getVal\s*\(\s*"([^"]+)"'),
        re.compile(r'\.key\s*=\s*"([^"]+)"'),
        re.compile(r'(?:[kK]ey\w*|\w*Str|\w*[tT]itle\w*|\w*[Pp]lace[Hh]older\w*|unitStr\w*)\s*=\s*"([^"]+)"'),
        re.compile(r'(?:\?|:)\s*"([A-Za-z][A-Za-z0-9_]+)"'),
        re.compile(r'getJWT\s*\([^,]+,\s*"[^"]*",\s*"([^"]+)"')]
deny = {'true', 'false', 'user_uid', 'android', 'lessonassets', 'English', 'ishScoreNotificationOn', 'ddd', 'dddd',
        'YOUR_INTERCOM_IOS_API_KEY', 'YOUR_INTERCOM_APP_ID'}

keys = set()
for root, _, files in os.walk(src):
    for f in files:
        if f.endswith('.cs'):
            text = open(os.path.join(root, f), encoding='utf-8', errors='ignore').read()
            for p in pats:
                keys.update(m.group(1) for m in p.finditer(text))
keys -= deny

# keys built at run time, and the status messages this server sends
for c in json.load(open(os.path.join(server, 'data', 'coaches.json'), encoding='utf-8')):
    keys.add(c['coachId'] + '_name')
for i in range(1, 17):
    keys.update({'LESSON%d_PREVIEW_TITLE' % i, 'LESSON%d_PREVIEW_CONTENT' % i})
keys.update({'dnaReportNotReadyPlaceholder', 'hScoreNotReadyPlaceholder'})
for name in os.listdir(server):
    if name.endswith('.cs'):
        text = open(os.path.join(server, name), encoding='utf-8').read()
        keys.update(re.findall(r'Out\.Fail\(\d+,\s*"([^"]+)"\)', text))
        keys.update(re.findall(r'Out\.Status\(\d+,\s*\d+,\s*"([^"]+)"', text))
        keys.update(re.findall(r'\["statusMessage"\]\s*=\s*"([^"]+)"', text))

if '--list' in sys.argv:
    print('\n'.join(sorted(keys, key=str.lower)))
    sys.exit(0)

status = 0
locdir = os.path.join(server, 'data', 'localization')
for name in sorted(os.listdir(locdir)):
    have = {}
    for line in open(os.path.join(locdir, name), encoding='utf-8'):
        if line.startswith('//') or '=' not in line:
            continue
        k, v = line.split('=', 1)
        have[k.strip().lower()] = v.strip()
    missing = sorted((k for k in keys if k.lower() not in have), key=str.lower)
    print('%s: %d keys, %d missing%s' % (name, len(have), len(missing), (': ' + ' '.join(missing)) if missing else ''))
    status |= bool(missing)
sys.exit(status)
